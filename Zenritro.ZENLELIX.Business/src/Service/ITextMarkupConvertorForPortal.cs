/*
 * Portal-side markup converter. It adds bulletin board br removal, paragraph removal and br
 * replacement, and converts semiopen answers between database and portal formats or splits them.
 */
namespace Zenritro.ZENLELIX.Business.Service
{
    public interface ITextMarkupConvertorForPortal : ITextMarkupConvertorBase
    {
        string RemoveBrTagsForBulletinBoard(string text);
        string ConvertSemiopenForPortal(string dbFormat);
        string ConvertSemiopenForDatabase(string portalFormat);
        string RempoveParagraphs(string text);
        string[] SplitSemiopens(string answerText);
        string ReplaceBrTags(string text, string replacement);
    }
}
