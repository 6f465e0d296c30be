using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Množina povolených operačních systémů pro migraci testujícího v reálném čase.
    /// </summary>
    [Serializable]
    public enum GadgetType
    {
        /// <summary>
        /// Neznámy operační systém
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Values follow implicitly from Unknown = 0, so Windows is 1 and iOS is 6. Inserting a
        /// member in between shifts every stored value after it.
        /// </summary>
        Windows,
        Linux,
        WebClient,
        WinRT,
        Android,
        iOS,
        /// <summary>
        /// A program that runs beside the test.
        /// </summary>
        BinaryProcess
    }
}
