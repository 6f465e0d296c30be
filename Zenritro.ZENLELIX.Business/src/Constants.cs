namespace Zenritro.ZENLELIX.Business
{
    /// <summary>
    /// Constants shared by the library and the program.
    /// </summary>
    public static class Constants
    {
        public static class General
        {
            /// <summary>
            /// Name of the logger that receives discarded messages.
            /// </summary>
            public const string DiscardedLogName = "Discarded";
        }

        public static class CommonConst
        {
            /// <summary>
            /// Culture of the user interface when no language is set.
            /// </summary>
            public const string LANGUAGE_PORTUGUESE = "pt-BR";
        }
    }
}
