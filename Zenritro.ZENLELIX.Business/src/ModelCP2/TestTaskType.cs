/*
 * Serializable task kinds, running from Basic to Open, with Unknown as the zero default.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [System.Serializable]
    public enum TestTaskType
    {
        Unknown,
        Basic,
        ImageMap,
        CompleteText,
        CompleteSentences,
        LinkTerm,
        LinkToText,
        Open
    }
}
