namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Typ masky.
    /// </summary>
    public enum MaskType
    {
        /// <summary>
        /// Neznámý (nedefinovaný) typ masky.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Regex.
        /// </summary>
        Regex = 1
    }
}
