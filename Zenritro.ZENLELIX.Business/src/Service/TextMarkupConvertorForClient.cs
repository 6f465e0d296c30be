using System.Text.RegularExpressions;
using System.Web;

namespace Zenritro.ZENLELIX.Business.Service
{
    /// <summary>
    /// Converts the HTML markup of task texts for the client's controls.
    /// </summary>
    public class TextMarkupConvertorForClient : ITextMarkupConvertorForClient
    {
        private static readonly Regex BrTagRegex = new Regex(@"<br\s*/?>", RegexOptions.IgnoreCase);
        private static readonly Regex LineEndRegex = new Regex(@"\r\n|\n|\r");
        private static readonly Regex TagRegex = new Regex(@"<[^>]*>");

        public string RemoveBrTags(string text)
        {
            return text == null ? null : BrTagRegex.Replace(text, string.Empty);
        }

        /// <summary>
        /// Replaces the line ends of the text by <paramref name="brTag"/>.
        /// </summary>
        public string ReplaceLineEndMarkers(string text, string brTag = "<br/>")
        {
            return text == null ? null : LineEndRegex.Replace(text, brTag);
        }

        public string ConvertTextForView(string text, string brTag = "<br/>")
        {
            return ReplaceLineEndMarkers(text ?? string.Empty, brTag);
        }

        /// <summary>
        /// Plain one-line text: line breaks become spaces, tags are dropped and entities decoded.
        /// </summary>
        public string ConvertTextForCombo(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            string plain = LineEndRegex.Replace(BrTagRegex.Replace(text, " "), " ");
            return HttpUtility.HtmlDecode(TagRegex.Replace(plain, string.Empty)).Trim();
        }
    }
}
