using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Properties;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Starts and closes the gadgets of a test: programs that the pupil may use beside the test. A gadget's program is
    /// the file of its resource, or, when it has none, the program that its name names.
    /// </summary>
    static class GadgetHelper
    {
        private const int CloseTimeout = 3000;
        private const int PollInterval = 250;

        private static readonly Dictionary<Gadget, Process> processes = new Dictionary<Gadget, Process>();

        /// <summary>
        /// A Windows gadget opens its own window on the desktop.
        /// </summary>
        public static bool IsDesktopGadget(Gadget gadget)
        {
            return gadget.Type == GadgetType.Windows;
        }

        /// <summary>
        /// Starts the gadget (or takes its running process), shows the desktop for a desktop gadget and brings the
        /// gadget's window to the front in the background; a failure there goes to the handler.
        /// </summary>
        public static void StartGadgetAndBringToFrontAsync(IGadgetHandler handler, Gadget gadget, int timeoutSeconds)
        {
            Process process = StartGadget(gadget);
            if (IsDesktopGadget(gadget))
            {
                handler.ShowDesktop();
            }
            var thread = new Thread(delegate()
            {
                try
                {
                    BringToFront(gadget, process, timeoutSeconds);
                }
                catch (Exception ex)
                {
                    LogManager.Warn("Gadget " + gadget.NameText + " failed", ex);
                    handler.GadgetExceptionHandler(gadget, ex);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Starts the gadget's program unless it runs already.
        /// </summary>
        public static Process StartGadget(Gadget gadget)
        {
            lock (processes)
            {
                Process process;
                if (processes.TryGetValue(gadget, out process) && !process.HasExited)
                {
                    return process;
                }
                try
                {
                    process = Process.Start(new ProcessStartInfo(GetProgram(gadget)) { UseShellExecute = false });
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Resources.EXC_ProcessCannotBeStarted, gadget.NameText), ex);
                }
                processes[gadget] = process;
                return process;
            }
        }

        /// <summary>
        /// Ends the gadget's program if it still runs.
        /// </summary>
        public static void CloseGadget(Gadget gadget)
        {
            Process process;
            lock (processes)
            {
                if (!processes.TryGetValue(gadget, out process))
                {
                    return;
                }
                processes.Remove(gadget);
            }
            try
            {
                if (!process.HasExited && !(process.CloseMainWindow() && process.WaitForExit(CloseTimeout)))
                {
                    process.Kill();
                    process.WaitForExit(CloseTimeout);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format(Resources.EXC_ProcessCannotBeClosed, gadget.NameText), ex);
            }
        }

        private static string GetProgram(Gadget gadget)
        {
            Resource resource = gadget.Resource;
            if (resource == null || resource.IsEmpty && string.IsNullOrEmpty(resource.FileName))
            {
                return gadget.NameText;
            }
            if (string.IsNullOrEmpty(resource.FileName))
            {
                resource.SaveToFileWithOriginalExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), false, true);
            }
            return resource.FileName;
        }

        /// <summary>
        /// Waits for the gadget's window and brings it to the front. A program that ends with an error before it
        /// shows a window did not start.
        /// </summary>
        private static void BringToFront(Gadget gadget, Process process, int timeoutSeconds)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            while (DateTime.Now < end)
            {
                if (process.HasExited)
                {
                    if (process.ExitCode != 0)
                    {
                        throw new ApplicationException(string.Format(Resources.EXC_ProcessCannotBeStarted, gadget.NameText));
                    }
                    return;
                }
                process.Refresh();
                if (process.MainWindowHandle != IntPtr.Zero)
                {
                    WindowHelper.TryActivateWindow(process.MainWindowHandle);
                    return;
                }
                Thread.Sleep(PollInterval);
            }
        }
    }
}
