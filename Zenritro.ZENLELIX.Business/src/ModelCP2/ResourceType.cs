namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [System.Serializable]
    public enum ResourceType
    {
        /// <summary>
        /// Serializable; Unknown is 0 and is the default, so new members belong at the end to keep
        /// existing values.
        /// </summary>
        Unknown,
        Picture,
        PictureMap,
        Video,
        Audio,
        Text,
        File,
        Javascript,
        /// <summary>
        /// A whole test given as a document.
        /// </summary>
        Test
    }
}
