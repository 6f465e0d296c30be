using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data;
using Zenritro.ZENLELIX.TestServer;
using Zenritro.ZENLELIX.Win;
using Zenritro.ZENLELIX.Win.Forms;
using Zenritro.ZENLELIX.Win.UserControls;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// Runs FormTest as RunTestSetCommand does (a proxy of the test, a modal FormTest) on its own STA thread and drives
    /// it like a pupil. The modal dialogs that the form opens go to <see cref="Dialogs"/>; a timer of that thread answers
    /// each one but the pause screen with the next of <see cref="Answers"/> (Yes when none is left) and keeps its caption
    /// in <see cref="Boxes"/>.
    /// </summary>
    internal sealed class FormTestDriver
    {
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        public readonly List<string> Boxes = new List<string>();
        public readonly List<Form> Dialogs = new List<Form>();

        public FormTest Form { get; private set; }
        public ITestProxy Proxy { get; private set; }
        public DialogResult Result { get; private set; }

        public static FormTestDriver Run(Test test, Action<FormTestDriver> steps, bool minimizable = false)
        {
            var driver = new FormTestDriver();
            Exception error = null;
            var thread = new Thread(() =>
            {
                ThreadExceptionEventHandler failed = (sender, e) => error = error ?? e.Exception;
                Application.ThreadException += failed;
                try
                {
                    driver.Proxy = new ClientProxyProvider().CreateTestProxy(test);
                    using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                    using (driver.Form = new FormTest(driver.Proxy, minimizable))
                    {
                        timer.Tick += driver.AnswerBoxes;
                        timer.Start();
                        driver.Form.Shown += (sender, e) => driver.Form.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                driver.Pump();
                                steps(driver);
                                if (!driver.Ended)
                                {
                                    driver.EndTest();
                                }
                            }
                            catch (Exception ex)
                            {
                                error = error ?? ex;
                            }
                            if (!driver.Ended)
                            {
                                // a failed test: the form lets itself be closed once the test counts as terminated
                                typeof(FormTest).GetField("mTestTerminated", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(driver.Form, true);
                                Application.RemoveMessageFilter((IMessageFilter)typeof(FormTest).GetField("mouseMessageFilter",
                                    BindingFlags.NonPublic | BindingFlags.Instance).GetValue(driver.Form));
                                driver.Form.Close();
                            }
                        }));
                        driver.Result = driver.Form.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    error = error ?? ex;
                }
                Application.ThreadException -= failed;
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromSeconds(120)))
            {
                throw new TimeoutException("FormTest did not close");
            }
            if (error != null)
            {
                throw new Exception("FormTest failed", error);
            }
            return driver;
        }

        private void AnswerBoxes(object sender, EventArgs e)
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (dialog.InvokeRequired || dialog == Form || !dialog.Modal || Dialogs.Contains(dialog))
                {
                    continue;
                }
                Dialogs.Add(dialog);
                if (dialog is FormPause)
                {
                    continue;
                }
                Boxes.Add(dialog.Text);
                dialog.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.Yes;
            }
        }

        /// <summary>
        /// Lets the form handle its pending messages, then waits until the condition holds (at most the seconds given).
        /// </summary>
        public bool Pump(Func<bool> until = null, double seconds = 0)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            do
            {
                Application.DoEvents();
                if (until != null && until())
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            while (DateTime.Now < end);
            Application.DoEvents();
            return until == null || until();
        }

        /// <summary>
        /// The test is over: the form has set its result and closes.
        /// </summary>
        public bool Ended
        {
            get { return Form.IsDisposed || Form.DialogResult != DialogResult.None; }
        }

        public void Answer(params DialogResult[] answers)
        {
            foreach (DialogResult answer in answers)
            {
                Answers.Enqueue(answer);
            }
        }

        /// <summary>
        /// The answer control of the current task.
        /// </summary>
        public Control AnswerControl
        {
            get { return Find<Panel>("panelCompositeTask").Controls.Cast<Control>().FirstOrDefault(); }
        }

        /// <summary>
        /// The task labels of the navigator.
        /// </summary>
        public IEnumerable<Label> TaskLabels()
        {
            return All<Label>(Find<TestSelectBox>()).Where(label => label.Tag is ITestTaskInfo);
        }

        public T Find<T>(string name = null) where T : Control
        {
            return All<T>(Form).FirstOrDefault(c => name == null || c.Name == name);
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T inner in All<T>(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// A click of the pupil on the control, as the control raises it.
        /// </summary>
        public void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            Pump();
        }

        public void Click(string buttonName)
        {
            Find<Button>(buttonName).PerformClick();
            Pump();
        }

        public void Key(Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { new KeyEventArgs(key) });
            Pump();
        }

        /// <summary>
        /// A turn of the mouse wheel at the cursor, handed to the message filters of the application as the message loop
        /// of Mono hands them a message. True when a filter took it.
        /// </summary>
        public bool Wheel(int delta)
        {
            var message = Message.Create(Form.Handle, 0x020A, new IntPtr(delta << 16), IntPtr.Zero);
            var filters = (ArrayList)typeof(Application).GetField("message_filters", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            bool taken = filters.Cast<IMessageFilter>().ToList().Any(filter => filter.PreFilterMessage(ref message));
            Pump();
            return taken;
        }

        /// <summary>
        /// Ends the test with the abort button, confirming every question.
        /// </summary>
        public void EndTest()
        {
            Answers.Clear();
            Click("btnAbort");
        }
    }

    /// <summary>
    /// Tests of the test server stand-in's sample test set (DataGenerator), joined as the program joins a test set it
    /// reads: the back references set and the campaign's resources in the tasks that name them.
    /// </summary>
    internal static class TestBuilder
    {
        private static long _id = 1000;

        /// <summary>
        /// The sample test: choice, text answer, image map, open answer, composite and script task.
        /// </summary>
        public static Test Sample(string serviceUrl = null)
        {
            List<TestTask> tasks = DataGenerator.NewTasks(true);
            tasks[2].Task.ResourcePost = Picture(ResourceType.PictureMap, 300, 100);
            tasks[2].Task.ResourcePost.Metadata = "Left, 0, 0, 150, 100/Right, 150, 0, 150, 100";
            tasks[5].Task.ResourcePost = new Resource { ResourceId = _id++, Type = ResourceType.Javascript, Format = MediaResourceFormat.HTML,
                OriginalFileName = "task.html", ImageBytes = Encoding.UTF8.GetBytes("<script></script>") };
            return NewTest(tasks, serviceUrl);
        }

        public static Test NewTest(IEnumerable<TestTask> tasks, string serviceUrl = null)
        {
            TestSet testSet = DataGenerator.NewTestSet(new Batch { TestCampaignContainerId = DataGenerator.CampaignId }, "AB12CD", "K7M2P9",
                new Person { LastName = "Novak", FirstName = "Jan" }, "Mathematics and reading", TestType.Certification, serviceUrl,
                DateTime.Today, DateTime.Today.AddDays(1), tasks);
            Test test = testSet.MainTest;
            test.TestSet = testSet;
            Link(test.Testlet, test);
            return test;
        }

        public static TestTask Task(TestTaskType type, string text, Resource resourcePost, TestAnswerType answerType, params string[] answers)
        {
            return DataGenerator.NewTask(ref _id, type, text, resourcePost,
                answers.Select((answer, i) => DataGenerator.Answer(ref _id, answerType, answer, i == 0)).ToArray());
        }

        public static void Link(Testlet testlet, Test test)
        {
            testlet.Test = test;
            foreach (TestTask task in testlet.TestTasks)
            {
                task.Testlet = testlet;
                task.Task.TestTask = task;
                foreach (TestQuestion question in task.TestQuestions)
                {
                    question.TestTask = task;
                    question.TestAnswers.ForEach(answer => answer.TestQuestion = question);
                }
            }
            foreach (Testlet child in testlet.Testlets)
            {
                child.ParentTestlet = testlet;
                Link(child, test);
            }
        }

        public static Resource Picture(ResourceType type, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.FillRectangle(Brushes.SteelBlue, 0, 0, width / 2, height);
                graphics.FillRectangle(Brushes.Gold, width / 2, 0, width - width / 2, height);
                bitmap.Save(stream, ImageFormat.Png);
                return new Resource { ResourceId = _id++, Type = type, Name = "picture.png", OriginalFileName = "picture.png", ImageBytes = stream.ToArray() };
            }
        }
    }
}
