using Zenritro.ZENLELIX.Business;

namespace Zenritro.ZENLELIX.Business.Helpers.SystemAbstraction.ApplicationHelper
{
    public interface IApplicationHelper
    {
        /// <summary>
        /// Enables the visual styles.
        /// </summary>
        void EnableVisualStyles();

        /// <summary>
        /// Informs all message pumps that they must terminate, and then closes all application windows after the messages have been processed.
        /// </summary>
        void ApplicationExit(IControlFormHelper form, bool disposing);
        
    }

    /// <summary>
    /// Lets a form expose its base Dispose so the application helper can call it when exiting.
    /// </summary>
    public interface IControlFormHelper
    {
        /// <summary>
        /// Calls the base dispose.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> if managed resource should be disposed; otherwise, false.</param>
        void DisposeBase(bool disposing);
    }


}
