/*
 * Adds a settable Id to an HTML item and exposes a matching HtmlElement through MyElement.
 */
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface
{
    internal interface IIdElement : IHtmlItem
    {
        #region Properties

        string Id { get; set; }

        HtmlElement MyElement { get; }

        #endregion
        
    }
}
