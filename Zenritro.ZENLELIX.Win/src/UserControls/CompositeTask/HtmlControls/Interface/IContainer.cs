/*
 * Declares an HTML item that holds its child items, each of type T, in a List that callers can
 * change directly.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface
{
    internal interface IContainer<T> : IHtmlItem
        where T : IHtmlItem
    {
        #region Properties

        List<T> Children { get; }

        #endregion
    }
}
