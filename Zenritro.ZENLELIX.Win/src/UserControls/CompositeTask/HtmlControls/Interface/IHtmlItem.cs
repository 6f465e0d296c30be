/*
 * Base contract for items that write themselves as HTML markup; the HtmlDocument can be set but
 * not read back through this interface.
 */
using System.Web.UI;
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface
{
    internal interface IHtmlItem
    {
        #region Methods

        void ToHtml(HtmlTextWriter writer);

        #endregion

        #region Properties

        HtmlDocument HtmlDocument { set; }

        #endregion
    }
}
