using System.Web.UI;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    /// <summary>
    /// A row of a table; it adds itself to its table.
    /// </summary>
    internal class TableRow : BaseContainer<TableCell>
    {
        public TableRow(Table parent)
        {
            parent.Children.Add(this);
        }

        public override void ToHtml(HtmlTextWriter writer)
        {
            ToHtml(writer, "tr", false);
        }
    }
}
