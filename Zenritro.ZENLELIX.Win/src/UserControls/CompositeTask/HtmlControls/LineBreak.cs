/*
 * Renders a fixed XHTML line break tag and supplies no style, so it carries no attributes.
 */
using System.Web.UI;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    class LineBreak : HtmlItem
    {
        public override void ToHtml(HtmlTextWriter writer)
        {
            writer.Write("<br/>");
        }

        protected override string FormatStyle()
        {
            return null;
        }
    }
}
