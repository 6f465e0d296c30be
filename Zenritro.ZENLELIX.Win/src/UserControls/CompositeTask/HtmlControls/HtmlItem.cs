using System.Web.UI;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    /// <summary>
    /// Base of the items that write a composite task as HTML: one element, its style and its content.
    /// </summary>
    internal abstract class HtmlItem : IHtmlItem
    {
        #region Style constants

        protected const string ITEM_DIV = "div";
        // the table cell a drag pool may stand in
        protected const string HTML_TABLE = "td";

        protected const string BASE_STYLE = "padding: 2px; vertical-align: bottom; overflow: hidden;";
        protected const string BORDER_STYLE = "border: 1px solid #6CAEFF;";
        protected const string DISPLAY_BLOCK = "display: block;";
        protected const string DISPLAY_INLINE_BLOCK = "display: inline-block;";
        protected const string MARGIN_STYLE = "margin: {0}px;";
        protected const string MARGIN_STYLE_ALL = "margin: {0}px {1}px {2}px {3}px;";
        protected const string WIDTH_STYLE = "width: {0}px;";
        protected const string HEIGHT_STYLE = "height: {0}px;";
        protected const string DEFAULT_DRAGPOOL_WIDTH_STYLE = "width: 97%;";
        protected const string BACKGROUND_COLOR_STYLE = "background-color: {0};";

        #endregion

        /// <summary>
        /// Writes this item as HTML.
        /// </summary>
        public abstract void ToHtml(HtmlTextWriter writer);

        /// <summary>
        /// Writes one element with the given tag around the item's content, with its style when asked.
        /// </summary>
        protected void ToHtml(HtmlTextWriter writer, string tag, bool writeStyle)
        {
            if (writeStyle)
            {
                string style = FormatStyle();
                if (!string.IsNullOrEmpty(style))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Style, style);
                }
            }
            writer.RenderBeginTag(tag);
            InnerToHtml(writer);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Writes the content of the item's element.
        /// </summary>
        protected virtual void InnerToHtml(HtmlTextWriter writer)
        {
        }

        protected virtual string FormatStyle()
        {
            return null;
        }

        /// <summary>
        /// The loaded document; items that find their elements in it override this.
        /// </summary>
        public virtual HtmlDocument HtmlDocument
        {
            set { }
        }
    }
}
