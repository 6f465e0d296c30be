namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Výčet typů vykreslení modelu (od toho se odvíjí mimo jiné metode zobrazení otázek apod.)
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>Modelové pravidlo pro klasickou desktopovou aplikaci</summary>
        Desktop = 0,

        /// <summary>Modelové pravidlo pro webový klient připojující se k ZENLELIX</summary>
        Web = 1,

        /// <summary>Modelové pravidlo pro mobilní klient připojující se k ZENLELIX</summary>
        Mobile = 2
    }
}
