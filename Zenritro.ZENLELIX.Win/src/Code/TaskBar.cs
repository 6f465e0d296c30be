using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Zenritro.ZENLELIX.Business;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Watches for nginx processes while the student's side runs.
    /// </summary>
    static class TaskBar
    {
        private const int CheckInterval = 5000;
        private const string NginxProcess = "nginx";

        private static readonly HashSet<int> reported = new HashSet<int>();
        private static Timer nginxTimer;

        public static void InitCheckProcessNginx()
        {
            if (Program.Const.StopCheckNginxActiveProcess && nginxTimer == null)
            {
                nginxTimer = new Timer(CheckProcessNginx, null, 0, CheckInterval);
            }
        }

        private static void CheckProcessNginx(object state)
        {
            foreach (Process process in Process.GetProcessesByName(NginxProcess))
            {
                if (reported.Add(process.Id))
                {
                    LogManager.WarnFormat("An nginx process is active (process {0}).", process.Id);
                }
            }
        }

        public static void DisposeProccessNginx()
        {
            if (nginxTimer != null)
            {
                nginxTimer.Dispose();
                nginxTimer = null;
            }
        }
    }
}
