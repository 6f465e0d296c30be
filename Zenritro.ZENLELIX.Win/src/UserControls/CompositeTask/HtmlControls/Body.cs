using System.Globalization;
using System.Web.UI;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    /// <summary>
    /// The body of the task's document, written in the font that the answers are measured with.
    /// </summary>
    internal class Body : BaseContainer<IHtmlItem>
    {
        public override void ToHtml(HtmlTextWriter writer)
        {
            ToHtml(writer, "body", true);
        }

        protected override string FormatStyle()
        {
            return string.Format(CultureInfo.InvariantCulture, "font-family: {0}; font-size: {1}px;", Common.TextFontFamily, Common.TextFontSize);
        }
    }
}
