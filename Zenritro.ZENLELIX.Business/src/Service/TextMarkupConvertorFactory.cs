/*
 * Returns a new client markup convertor on every call.
 */
namespace Zenritro.ZENLELIX.Business.Service
{
    public static class TextMarkupConvertorFactory
    {
        public static ITextMarkupConvertorForClient CreateTextMarkupConvertorForClient()
        {
            return new TextMarkupConvertorForClient();
        }
    }
}
