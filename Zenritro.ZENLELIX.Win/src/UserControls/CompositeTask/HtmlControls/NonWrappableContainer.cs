/*
 * Container of HTML items that renders itself as a div through the base container's ToHtml
 * overload. When PreventWrap is set, its style is "white-space: nowrap;", which keeps its content
 * on one line. Otherwise the style is empty.
 */
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;
using System.Web.UI;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    class NonWrappableContainer : BaseContainer<IHtmlItem>
    {
        private bool _preventWrap = false;
        public bool PreventWrap
        {
            get { return _preventWrap; }
            set { _preventWrap = value; }
        }

        public override void ToHtml(HtmlTextWriter writer)
        {
            ToHtml(writer, "div", false);
        }

        protected override string FormatStyle()
        {
            if (this.PreventWrap)
            {
                return "white-space: nowrap;";
            }
            else return string.Empty;
        }
    }
}
