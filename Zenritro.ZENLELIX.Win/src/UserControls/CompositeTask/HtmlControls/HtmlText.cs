using System.Web.UI;

using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    /// <summary>
    /// Represents a literal Html component
    /// </summary>
    class HtmlText : HtmlItem, IText
    {
        /// <summary>
        /// Contains text to be converted to Html.
        /// </summary>
        private string _text;

        /// <summary>
        /// Creates a instance based of the provided text
        /// </summary>
        /// <param name="text">The text to be converted to Html.</param>
        public HtmlText(string text)
        {
            this.Text = text;
        }

        #region IText implementation

        public string Text
        {
            get { return _text; }
            private set { _text = value; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Writes the Text value to the HtmlTextWriter object, name writer.
        /// </summary>
        public override void ToHtml(HtmlTextWriter writer)
        {
            if (this.Text != null)
            {
                writer.Write(this.Text);
            }
        }

        protected override void InnerToHtml(HtmlTextWriter writer)
        {
            // NOP
        }

        protected override string FormatStyle()
        {
            return null;
        }

        #endregion
    }
}
