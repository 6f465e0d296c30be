using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Win;
using Zenritro.ZENLELIX.Win.Service;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// Runs the administrator's station as the configuration start does (Application.Run of AppSettingsForm) on its own
    /// STA thread. A timer of that thread answers its dialogs: the login with the next of <see cref="Passwords"/>
    /// (cancelled when none is left), the batch offered on opening with <see cref="TakeOfferedBatch"/>, a message box with
    /// the next of <see cref="Answers"/> (Yes when none is left). Then the steps run on the form's thread.
    /// </summary>
    internal sealed class AdminDriver
    {
        public const string Login = "600100200";

        public readonly Queue<string> Passwords = new Queue<string>(new[] { "admin" });
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        public readonly List<string> Boxes = new List<string>();
        public readonly List<string> Offered = new List<string>();
        public bool TakeOfferedBatch;
        public string Info;

        public AppSettingsForm Form { get; private set; }

        public static AdminDriver Run(Action<AdminDriver> steps, Action<AdminDriver> setUp = null)
        {
            var driver = new AdminDriver();
            if (setUp != null)
            {
                setUp(driver);
            }
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // while the form runs, its BackgroundWorkers report back through a control of this thread
                    var control = new Control();
                    control.CreateControl();
                    Control previous = StudentDriver.PostTo(control);
                    using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        timer.Tick += driver.AnswerDialogs;
                        timer.Start();
                        driver.Form = new AppSettingsForm();
                        driver.Form.Shown += (sender, e) =>
                        {
                            if (driver.Form.IsDisposed)
                            {
                                return;
                            }
                            driver.Form.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    steps(driver);
                                }
                                catch (Exception ex)
                                {
                                    error = ex;
                                }
                                if (!driver.Form.IsDisposed)
                                {
                                    driver.Form.Close();
                                }
                            }));
                        };
                        Application.Run(driver.Form);
                    }
                    StudentDriver.PostTo(previous);
                }
                catch (Exception ex)
                {
                    error = error ?? ex;
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromSeconds(180)))
            {
                throw new TimeoutException("The administrator's station did not close");
            }
            if (error != null)
            {
                throw new Exception("The administrator's station failed", error);
            }
            return driver;
        }

        private void AnswerDialogs(object sender, EventArgs e)
        {
            List<Form> modal = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
            foreach (Form box in modal)
            {
                if (box.GetType().FullName.Contains("MessageBox"))
                {
                    FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Boxes.Add(box.Text + ": " + (text == null ? string.Empty : text.GetValue(box)));
                    box.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.Yes;
                }
                else if (box is LoginForm && modal.Count == 1 && Find<TextBox>(box, "tbPassword").Text.Length == 0)
                {
                    if (Passwords.Count == 0)
                    {
                        box.DialogResult = DialogResult.Cancel;
                        continue;
                    }
                    Find<TextBox>(box, "tbLogin").Text = Login;
                    Find<TextBox>(box, "tbPassword").Text = Passwords.Dequeue();
                    box.BeginInvoke(new Action(Find<Button>(box, "btnOK").PerformClick));
                }
                else if (box is BatchSelectorSimple)
                {
                    Offered.AddRange(Find<ListBox>(box, "listBatches").Items.Cast<GetBatchListForSchoolClient_Result>().Select(b => b.TestCampaignContainerName));
                    box.DialogResult = TakeOfferedBatch ? DialogResult.OK : DialogResult.Cancel;
                }
                else if (box is DistributeTestsInfo)
                {
                    Info = string.Join(Environment.NewLine, box.Controls.Cast<Control>().Select(c => c.Text));
                    box.DialogResult = DialogResult.OK;
                }
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        public T Find<T>(string name) where T : Control
        {
            return Find<T>(Form, name);
        }

        /// <summary>
        /// Calls a handler or another private method of the form, as its button or the program would.
        /// </summary>
        public object Call(string method, params object[] args)
        {
            return typeof(AppSettingsForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
        }

        public void Click(string handler)
        {
            Call(handler, null, EventArgs.Empty);
        }

        /// <summary>
        /// Lets the form handle its pending messages until the condition holds (at most the seconds given).
        /// </summary>
        public bool Pump(Func<bool> until, double seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return until();
        }

        public void Select(DataGridView grid, Func<DataGridViewRow, bool> which)
        {
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows)
            {
                row.Selected = which(row);
            }
        }

        public static string Key(DataGridViewRow row)
        {
            return Convert.ToString(row.Cells[0].Value);
        }

        /// <summary>
        /// Ends a pupil's test set of the repository as the pupil's station does: times, state and the copy in the delivery folder.
        /// </summary>
        public static void Finish(string testKey, string studentKey, string savedKey = null)
        {
            var manager = TestSetManagerFactory.Factory().CreateTestSetManager();
            TestSet testSet = manager.LoadTestSetFromRepository(manager.FindTestSetsInRepository(testKey).Single(), studentKey);
            testSet.StudentKey = studentKey;
            testSet.TestKey = savedKey ?? testKey;
            testSet.DateStarted = DateTime.Now.AddMinutes(-30);
            testSet.DateEnded = DateTime.Now;
            testSet.DeliveryState = TestSetDeliveryState.OK;
            testSet.PcName = "PC01";
            manager.SaveTestSetToDelivery(testSet);
        }

        /// <summary>
        /// Empties the folders of the program that the tests fill.
        /// </summary>
        public static void Clean()
        {
            StudentDriver.ClearFolders();
            File.Delete(AppContext.Current.TestStationsPath);
            AppContext.LogoutUser();
        }
    }
}
