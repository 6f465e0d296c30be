/*
 * Options for preprocessing a text box answer, with None as the default.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public enum TextBoxAnswerPreprocessType
    {
        None,
        ReduceWhitespaces,
        CaseSensitive,
        CaseInsensitive,
        Number
    }
}
