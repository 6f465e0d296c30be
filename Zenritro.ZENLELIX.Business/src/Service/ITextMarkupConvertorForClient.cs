/*
 * Client-side markup converter that adds a conversion of text for combo boxes.
 */
namespace Zenritro.ZENLELIX.Business.Service
{
    public interface ITextMarkupConvertorForClient : ITextMarkupConvertorBase
    {
        string ConvertTextForCombo(string text);
    }
}
