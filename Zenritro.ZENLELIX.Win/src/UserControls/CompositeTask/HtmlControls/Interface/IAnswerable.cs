/*
 * Declares an identified HTML element that is also an answerable component and exposes its answer
 * as a string.
 */
using Zenritro.ZENLELIX.Win.Code;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface
{
    internal interface IAnswerable : IIdElement, IAnswerableComponent
    {
        #region Properties

        string Answer { get; }

        #endregion
    }
}
