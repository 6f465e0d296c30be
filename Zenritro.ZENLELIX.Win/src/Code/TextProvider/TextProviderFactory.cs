/*
 * Hands out the program's text provider: the static Factory returns a new factory, and each
 * GetTextProvider call builds a fresh TextProvider.
 */
namespace Zenritro.ZENLELIX.Win.Code.TextProvider
{
    /// <summary>
    /// Gives the program's ITextProvider.
    /// </summary>
    internal class TextProviderFactory : ITextProviderFactory
    {
        public static ITextProviderFactory Factory()
        {
            return new TextProviderFactory();
        }

        public ITextProvider GetTextProvider()
        {
            return new TextProvider();
        }
    }
}
