using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// A program run while checking the computer, and how the run went.
    /// </summary>
    [Serializable]
    public class SWInfo
    {
        public SWInfo(string name, string command, string arguments)
        {
            Name = name;
            Command = command;
            Arguments = arguments;
        }

        public string Name { get; set; }

        public string Command { get; set; }

        public string Arguments { get; set; }

        public bool SuccessfulRun { get; set; }

        public string StatusMessage { get; set; }
    }
}
