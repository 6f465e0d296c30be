using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// Turns the marked-up texts of a task into the HTML that the script task shows.
    /// </summary>
    internal static class TaskTextEncoder
    {
        private static readonly ITextMarkupConvertorForClient TextMarkupConvertor = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();

        public static string EncodeText(string text)
        {
            return text == null ? null : TextMarkupConvertor.ConvertTextForView(text);
        }
    }
}
