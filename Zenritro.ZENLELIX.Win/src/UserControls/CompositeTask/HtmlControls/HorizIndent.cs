using System.Web.UI;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    /// <summary>
    /// An empty line between the pool of answers and the questions.
    /// </summary>
    internal class HorizIndent : HtmlItem
    {
        public override void ToHtml(HtmlTextWriter writer)
        {
            ToHtml(writer, ITEM_DIV, true);
        }

        protected override string FormatStyle()
        {
            return "clear: both; height: 10px;";
        }
    }
}
