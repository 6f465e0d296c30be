/*
 * Shows a borderless splash window with the logo and a status label, and does its work from the
 * Shown event. A validation hook either yields a message to display or lets the splash stay on
 * screen for about two seconds while the message loop is pumped. If the form was built with
 * startApp true, it then launches the loader executable with this process's id, hides itself and
 * blocks until the loader exits. The Shown handler closes the form afterwards, and a helper polls
 * a process's main window title with retries.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Win.Properties;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Splash Screen On Application Lunch.
    /// </summary>
    public class SplashForm : Form
    {
        private IContainer components;
        private Label lblStatus;
        /// <summary>
        /// Set at construction; when false the splash only displays for its delay and then closes
        /// without launching anything.
        /// </summary>
        private readonly bool m_startApp;

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashForm" /> class.
        /// </summary>
        public SplashForm(bool startApp)
        {
            m_startApp = startApp;
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashForm));
            lblStatus = new Label();
            SuspendLayout();
            resources.ApplyResources(lblStatus, "lblStatus");
            lblStatus.AutoEllipsis = true;
            lblStatus.BackColor = Color.White;
            lblStatus.Name = "lblStatus";
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = Resources.Logo;
            Controls.Add(lblStatus);
            FormBorderStyle = FormBorderStyle.None;
            Name = "SplashForm";
            Shown += new EventHandler(SplashForm_Shown);
            ResumeLayout(false);
        }

        /// <summary>
        /// Validates the patches.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        private bool ValidatePatches(out string message)
        {
            message = string.Empty;
            return true;
        }

        /// <summary>
        /// Handles the Shown event of the splash form.
        /// </summary>
        private void SplashForm_Shown(object sender, EventArgs e)
        {
            // Paints the form before the blocking work below, because the handler runs on the UI
            // thread and nothing else would redraw it until the handler returns.
            Update();
            string message;
            if (!ValidatePatches(out message))
            {
                AppMessageBox.Show(this, message);
            }
            else
            {
                UpdateSplash();
            }
            // Reached only after ShowSplash returns, which with startApp true means after the
            // loader process has exited.
            Close();
        }

        /// <summary>
        /// Shows the splash and starts the application.
        /// </summary>
        private void ShowSplash()
        {
            //for loop is to increase the time for splash showing
            for (int i = 0; i < 200; i++)
            {
                // 200 iterations of 10 ms give roughly two seconds; Update and DoEvents keep the
                // window painted and responsive while the thread sleeps.
                System.Threading.Thread.Sleep(10);
                Update();
                Application.DoEvents();
            }

            if (m_startApp)
            {
                int pid = Process.GetCurrentProcess().Id;
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.FileName = "ZENLELIX\\Zenritro.ZENLELIX.Loader.exe";
                // The loader receives this process's id as its only argument, for example "4120".
                processInfo.Arguments = string.Format("{0}", pid);
                processInfo.WindowStyle = ProcessWindowStyle.Maximized;
                processInfo.UseShellExecute = true;
                Process process = Process.Start(processInfo);

                process.PriorityClass = ProcessPriorityClass.High;
                WindowState = FormWindowState.Minimized;

                Hide();

                // Blocks the UI thread until the loader exits, with the splash hidden and
                // minimized meanwhile.
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Waits for window ready.
        /// </summary>
        /// <param name="p">The p.</param>
        private void waitForWindowReady(Process p)
        {
            // Waits up to one second for the process to go idle, then polls up to 15 times one
            // second apart, so the whole wait lasts roughly 16 seconds at most.
            p.WaitForInputIdle(1000);
            int max = 15, i = 0;
            for (; i < max; i++)
            {
                try
                {
                    // Refresh makes MainWindowTitle report the process's current window rather
                    // than a previously read value.
                    p.Refresh();
                    if (WindowHelper.isWindowReady(p.MainWindowTitle))
                    {
                        break;
                    }
                    else
                    {
                        LogManager.ErrorFormat("[SplashForm.waitForWindowReady] Retring {0} reason: starting more instances.  ", i);
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and retried like a window that is not ready; after the
                    // last attempt the method returns without reporting the outcome.
                    LogManager.ErrorFormat(ex, "[SplashForm.waitForWindowReady] Retring {0} ", i);
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
            }
        }

        /// <summary>
        /// Updates the splash.
        /// </summary>
        private void UpdateSplash()
        {
            ShowSplash();
        }
    }
}
