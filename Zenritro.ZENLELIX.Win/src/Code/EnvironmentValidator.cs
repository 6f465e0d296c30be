using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Zenritro.ZENLELIX.Business;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Checks the environment of the student's side while it runs: Internet Explorer may run beside
    /// the test only when the command line allowed it.
    /// </summary>
    public class EnvironmentValidator : IDisposable
    {
        private const int CheckInterval = 5000;
        private const string InternetExplorerProcess = "iexplore";

        private readonly bool iExploreOn;
        private readonly HashSet<int> reported = new HashSet<int>();
        private Timer timer;

        public EnvironmentValidator(bool iExploreOn)
        {
            this.iExploreOn = iExploreOn;
        }

        public void Start()
        {
            if (Program.Const.ActiveEnviromentValidator && !iExploreOn && timer == null)
            {
                timer = new Timer(Check, null, 0, CheckInterval);
            }
        }

        private void Check(object state)
        {
            foreach (Process process in Process.GetProcessesByName(InternetExplorerProcess))
            {
                if (reported.Add(process.Id))
                {
                    LogManager.WarnFormat("Internet Explorer runs beside the test (process {0}).", process.Id);
                }
            }
        }

        public void Dispose()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }
    }
}
