/*
 * Shared text markup conversions; the line break tag parameters default to <br/> but accept any
 * other tag.
 */
namespace Zenritro.ZENLELIX.Business.Service
{
    public interface ITextMarkupConvertorBase
    {
        string RemoveBrTags(string text);
        string ReplaceLineEndMarkers(string text, string brTag = "<br/>");
        string ConvertTextForView(string text, string brTag = "<br/>");
    }
}
