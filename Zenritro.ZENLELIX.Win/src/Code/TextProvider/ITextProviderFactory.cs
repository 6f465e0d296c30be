/*
 * Declares the factory callers use to obtain an ITextProvider implementation.
 */
namespace Zenritro.ZENLELIX.Win.Code.TextProvider
{
    internal interface ITextProviderFactory
    {
        ITextProvider GetTextProvider();
    }
}
