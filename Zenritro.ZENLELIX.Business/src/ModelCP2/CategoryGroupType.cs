namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Typ skupinové proměnné.
    /// </summary>
    public enum CategoryGroupType
    {
        /// <summary>
        /// Povinný
        /// </summary>
        Povinny = 1,

        /// <summary>
        /// Povinný volitelný
        /// </summary>
        PovinneVolitelny = 2,

        /// <summary>
        /// Nepovinný
        /// </summary>
        Nepovinny = 3
    }


}
