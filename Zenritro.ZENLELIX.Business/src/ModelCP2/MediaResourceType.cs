/*
 * Serializable kinds of media resource, with Unknown as the zero default.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [System.Serializable]
    public enum MediaResourceType
    {
        Unknown,
        Picture,
        Audio,
        Video,
        File
    }
}
