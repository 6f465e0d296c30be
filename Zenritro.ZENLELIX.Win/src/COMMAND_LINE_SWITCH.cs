namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Command line switches of the program.
    /// </summary>
    static class COMMAND_LINE_SWITCH
    {
        /// <summary>Runs the student's side.</summary>
        public const string EXTERNAL_RUN = "/run";

        /// <summary>Opens the administrator's station.</summary>
        public const string CONFIGURATION = "/config";

        /// <summary>Launch code of the day: /launch=day+month+year.</summary>
        public const string LAUNCH = "/launch=";

        /// <summary>Opens the page in Internet Explorer (needs the launch code).</summary>
        public const string INTERNET_EXPLORER = "/ie";

        /// <summary>Lets Internet Explorer run beside the test (needs the launch code).</summary>
        public const string IEXPLORE_ON = "/iexplore";
    }
}
