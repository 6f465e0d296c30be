/*
 * Renders a container of rows as an absolutely positioned HTML table.
 */
using System.Web.UI;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    class Table : BaseContainer<TableRow>
    {
        public Table()
            : base()
        {
        }

        public override void ToHtml(HtmlTextWriter writer)
        {
            ToHtml(writer, "table", false);
        }

        protected override string FormatStyle()
        {
            // Left and top both use DEFAULT_OFFSET, so this style places every table at the same
            // offset.
            string style = string.Format("position:{0};left:{1}px;top:{2}px;",
                Common.POSITION_ABSOLUTE, Common.DEFAULT_OFFSET, Common.DEFAULT_OFFSET);
            return style;
        }
    }
}
