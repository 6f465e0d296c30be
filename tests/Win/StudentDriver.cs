using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.TestServer;
using Zenritro.ZENLELIX.Tests.Server;
using Zenritro.ZENLELIX.Win;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.UserControls;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// Runs a part of the student's side on its own STA thread as the program runs it. A timer of that thread hands each
    /// window of the thread that opens, once, to the script given for its type (<see cref="On{T}"/>); a message box is
    /// answered Yes and its text goes to <see cref="Messages"/>.
    /// </summary>
    internal sealed class StudentDriver
    {
        public readonly List<string> Messages = new List<string>();
        public readonly List<Form> Shown = new List<Form>();
        private readonly Dictionary<Type, Action<Form>> _scripts = new Dictionary<Type, Action<Form>>();
        private Exception _error;

        public StudentDriver On<T>(Action<T> script) where T : Form
        {
            _scripts[typeof(T)] = form => script((T)form);
            return this;
        }

        public void Run(Action body)
        {
            var thread = new Thread(() =>
            {
                ThreadExceptionEventHandler failed = (sender, e) => _error = _error ?? e.Exception;
                Application.ThreadException += failed;
                var control = new Control();
                control.CreateControl();
                Control previous = PostTo(control);
                try
                {
                    using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        timer.Tick += AnswerWindows;
                        timer.Start();
                        body();
                    }
                }
                catch (Exception ex)
                {
                    _error = _error ?? ex;
                }
                PostTo(previous);
                Application.ThreadException -= failed;
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromSeconds(180)))
            {
                throw new TimeoutException("The student's side did not end: " + string.Join(", ", Shown.Select(form => form.GetType().Name + (form.Visible ? " (open)" : "")))
                    + "; " + string.Join(" | ", Messages) + (_error == null ? string.Empty : "; " + _error));
            }
            if (_error != null)
            {
                throw new Exception("The student's side failed", _error);
            }
        }

        private void AnswerWindows(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form.InvokeRequired || !form.Visible || Shown.Contains(form))
                {
                    continue;
                }
                Shown.Add(form);
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(form));
                    form.DialogResult = DialogResult.Yes;
                }
                else if (_scripts.ContainsKey(form.GetType()))
                {
                    form.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            _scripts[form.GetType()](form);
                        }
                        catch (Exception ex)
                        {
                            _error = _error ?? ex;
                            form.Close();
                        }
                    }));
                }
            }
        }

        // Mono's WindowsFormsSynchronizationContext posts to one control, made on the first UI thread of the process, and each
        // test has a UI thread of its own: while the body runs, the background workers report back through a control of it.
        private static readonly FieldInfo InvokeControl = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);

        internal static Control PostTo(Control control)
        {
            Control previous = InvokeControl == null ? null : (Control)InvokeControl.GetValue(null);
            if (InvokeControl != null)
            {
                InvokeControl.SetValue(null, control);
            }
            return previous;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Types the keys into the welcome screen, ticks the agreement box if asked and presses the login button.
        /// </summary>
        public static void Login(FormWelcome form, string testKey, string studentKey, bool agree = true)
        {
            Find<TextBox>(form, "tbTestKey").Text = testKey;
            Find<TextBox>(form, "tbStudentKey").Text = studentKey;
            Find<CheckRadioBox>(form, "chkAgreeToPassTheTest").Checked = agree;
            Find<Button>(form, "button1").PerformClick();
            if (!form.IsDisposed && form.Visible)
            {
                Find<Button>(form, "btnCancel").PerformClick();
            }
        }

        /// <summary>
        /// Lets the thread's windows work until the condition holds, at most the seconds given.
        /// </summary>
        public static bool Wait(Func<bool> until, double seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return until();
        }

        /// <summary>
        /// The command context of the external run, its first command (the welcome screen) executed.
        /// </summary>
        public static CommandContext OpenWelcome(StudentDriver driver)
        {
            var context = new CommandContext(false);
            driver.Run(() => context.TestSetCommands.Dequeue().Execute(context));
            return context;
        }

        public static void ClearFolders()
        {
            foreach (string folder in new[] { AppContext.Current.RepositoryPath, AppContext.Current.DeliveryPath })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            AppContext.Current.CurrentTestSet = null;
            AppContext.Current.CurrentUser = null;
        }

        /// <summary>
        /// Puts a batch of the test server's data folder into the repository as the administrator's station does.
        /// </summary>
        public static void Import(TestServerFixture server, long campaignId)
        {
            string file = Path.Combine(server.DataFolder, TestServiceStandIn.BatchesFolder, campaignId.ToString(CultureInfo.InvariantCulture) + ".xml");
            BatchDownloader.ProcessBatch(null, TestSetManagerFactory.Factory().CreateTestSetManager(),
                TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository),
                new BatchResult(BatchType.Tests), Batch.GetBatchHeader(file), file);
        }

        /// <summary>
        /// Adds to the imported campaign a pupil's test set of two tasks with the given campaign dates, changed as asked.
        /// </summary>
        public static TestSet AddTestSet(TestServerFixture server, string testKey, int startDays, int endDays, Action<TestSet> change = null)
        {
            var batch = new Batch { TestCampaignContainerId = DataGenerator.CampaignId, TestCampaignContainerName = "Spring tests 2026" };
            TestSet testSet = DataGenerator.NewTestSet(batch, testKey, "K7M2P9", new Person { LastName = "Nova", FirstName = "Ana" }, "Mathematics",
                TestType.Certification, server.Url, DateTime.Today.AddDays(startDays), DateTime.Today.AddDays(endDays), DataGenerator.NewTasks(false).Take(2));
            testSet.MainTest.CanSaveAndSend = true;
            if (change != null)
            {
                change(testSet);
            }
            TestSetManagerFactory.Factory().CreateTestSetManager().SaveTestSetToSpecificDirectory(
                Path.Combine(AppContext.Current.RepositoryPath, DataGenerator.CampaignId.ToString(CultureInfo.InvariantCulture)), testSet, true);
            return testSet;
        }
    }
}
