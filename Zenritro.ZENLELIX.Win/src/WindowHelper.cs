/*
 * Finds top-level windows by class or title through user32 and acts on them. It can send a
 * message, end a dialog with a chosen result, or bring a window or each matching process's main
 * window to the front. Lookups that find nothing are logged and skipped. The activation helpers
 * report success from BringWindowToTop, or from a count of processes.
 */
using System;
using System.Diagnostics;
using zenlelix = Zenritro.ZENLELIX.Business;

namespace Zenritro.ZENLELIX.Win
{
    static class WindowHelper
    {
        const UInt32 c_lMessageActiveApp = 0x00000002;
        const uint WM_CLOSE = 0x0010;
        
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern uint SendMessage(IntPtr hWnd, UInt32 uMsg, UInt32 wParam, UInt32 lParam);

        [System.Runtime.InteropServices.DllImport("User32.dll", ExactSpelling = true)]
        public extern static Boolean EndDialog(IntPtr HandleWindow, IntPtr Result);
        
        /// <summary>
        /// A second FindWindow binding whose class argument is a pointer, so callers can pass
        /// IntPtr.Zero to match by title alone.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(IntPtr h, string lpWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        public static void CheckAndKillWindow(string classname, string title)
        {
            // Sends the c_lMessageActiveApp value, not WM_CLOSE, with zero wParam and lParam to
            // the matching window.
            ActivateHelper(classname, title, c_lMessageActiveApp);
        }
        public static void CheckDialogWindow(string title)
        {
            // A null class name matches any window class, so the first top-level window found with
            // this title receives WM_CLOSE.
            ActivateHelper(null, title, WM_CLOSE);
        }

        public static bool CheckDialogWindow(string title, System.Windows.Forms.DialogResult dr)
        {
            bool result = false;
            var ptr = FindWindow(null, title);
            if (ptr != IntPtr.Zero)
            {
                zenlelix.LogManager.DebugFormat("Window handle {0}",ptr.ToInt64());                
                // The DialogResult enum value becomes the dialog's result code; for example,
                // DialogResult.OK passes 1.
                result = EndDialog(ptr, new IntPtr((int)dr));
            }
            else
            {
                zenlelix.LogManager.DebugFormat("Cant find window handle {0}", title);
            }
            zenlelix.LogManager.DebugFormat("Result {0}", result);
            return result;
        }

        static void ActivateHelper(string classname, string title, UInt32 flag)
        {
            var ptr = FindWindow(classname, title);
            if (ptr != IntPtr.Zero)
            {
                zenlelix.LogManager.DebugFormat("Window handle {0}", ptr.ToInt64());
                SendMessage(ptr, flag, 0, 0);
            }
            else
            {
                zenlelix.LogManager.DebugFormat("Cant find window handle {0}, {1}, message {2}",classname, title,flag);
            }
        }


        
        public static int ActivateProcess(string p)
        {
            var processes = Process.GetProcessesByName(p);
            // The argument is a process name as GetProcessesByName expects it, without path or
            // extension. No match returns 0.
            if (processes == null || processes.Length == 0) return 0;
            try
            {
                foreach (var process in processes)
                {
                    var ptr = process.MainWindowHandle;
                    WindowHelper.SetForegroundWindow(ptr);
                    WindowHelper.BringWindowToTop(ptr);
                }
                // Returns the number of matched processes, whether or not each window actually
                // came to the front. An exception inside the loop is logged and returns 0.
                return processes.Length;
            }catch(Exception ex)
            {
                zenlelix.LogManager.Error("Error activating process", ex);
                return 0;
            }
        }

        public static bool TryActivateWindow(IntPtr ptr)
        {            
            WindowHelper.SetForegroundWindow(ptr);
            // The outcome of SetForegroundWindow is ignored, so the result reflects
            // BringWindowToTop alone.
            bool result = WindowHelper.BringWindowToTop(ptr);
            return result;
        }

        /// <summary>
        /// Whether a window with the given title exists.
        /// </summary>
        public static bool isWindowReady(string title)
        {
            // A null or empty title returns false without any window lookup.
            return !string.IsNullOrEmpty(title) && FindWindow(IntPtr.Zero, title) != IntPtr.Zero;
        }

        public static bool TryActivateWindow(string title)
        {
            // If no window matches, the zero handle is still passed on, and the result comes from
            // BringWindowToTop called on it.
            var ptr = FindWindow(IntPtr.Zero, title);
            bool b = TryActivateWindow(ptr);
            return b;
        }
    }
}
