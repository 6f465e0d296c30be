/*
 * Declares an HTML item that exposes its text as read-only.
 */
namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface
{
    internal interface IText : IHtmlItem
    {
        #region Properties

        string Text { get; }

        #endregion
    }
}
