/*
 * The student's side runs as a WinForms application context. The constructor queues one command
 * and a borderless, maximized background form. Once that form is first shown, queued commands are
 * dequeued and executed with this context until the queue is empty, and then the form is closed.
 * At the end of testing, each question's points are evaluated, the report is shown, the test set
 * is saved to the delivery folder and then uploaded. A failed save stops before any upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Win.Code.TestLoader;
using Zenritro.ZENLELIX.Win.Code.TestSetCommand;
using Zenritro.ZENLELIX.Win.Forms;
using Zenritro.ZENLELIX.Win.Properties;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// The student's side: executes the queued commands (welcome, the tests, the results) over a full-screen
    /// background and ends the program when none is left.
    /// </summary>
    class CommandContext : ApplicationContext, ICommandContext
    {
        private readonly ITestSetManager _testSetManager = TestSetManagerFactory.Factory().CreateTestSetManager();

        public Queue<ITestSetCommand> TestSetCommands { get; private set; }

        public IList<ITestProxy> TestProxies { get; private set; }

        public CommandContext(bool openInternetExplorer)
        {
            TestSetCommands = new Queue<ITestSetCommand>();
            TestProxies = new List<ITestProxy>();
            // The queue starts with this single command. RunCommands executes whatever the queue
            // holds once the background is shown.
            TestSetCommands.Enqueue(new OpenTestSetCommand(false));

            // Borderless and maximized, the form covers the whole screen behind the test windows.
            MainForm = new BackgroundForm { FormBorderStyle = FormBorderStyle.None, WindowState = FormWindowState.Maximized };
            // Commands start from the Shown event, not the constructor, so they run only after the
            // background is on screen.
            MainForm.Shown += RunCommands;
        }

        // runs once: Mono raises Shown again when a windowed run shows the main form again
        private void RunCommands(object sender, EventArgs e)
        {
            MainForm.Shown -= RunCommands;
            // Count is read on every pass. A command that enqueues more during Execute extends the
            // loop, and an empty queue ends it.
            while (TestSetCommands.Count > 0)
            {
                TestSetCommands.Dequeue().Execute(this);
            }
            // Closing the main form ends the application context, and with it the program.
            MainForm.Close();
        }

        // a test with a desktop gadget lets the student reach the desktop
        public void EnableWindowedRun()
        {
            MainForm.Hide();
        }

        /// <summary>
        /// The Shown handler is already removed, so showing the form again does not restart the
        /// commands.
        /// </summary>
        public void DisableWindowedRun()
        {
            MainForm.Show();
        }

        public void CalculateResults(TestSet testSet)
        {
            foreach (Test test in testSet.Tests)
            {
                CalculateResults(test.Testlet);
            }
        }

        /// <summary>
        /// Walks the testlet tree depth first: this testlet's evaluable questions get their points,
        /// then each child testlet in turn. A null testlet is skipped.
        /// </summary>
        private static void CalculateResults(Testlet testlet)
        {
            if (testlet == null)
                return;
            foreach (TestQuestion question in testlet.TestQuestions)
            {
                if (question.CanEvaluatePoints)
                    question.EvaluateQuestionPoints();
            }
            foreach (Testlet childTestlet in testlet.Testlets)
            {
                CalculateResults(childTestlet);
            }
        }

        public void ShowResults()
        {
            TestSet testSet = AppContext.Current.CurrentTestSet;
            Test mainTest = testSet.MainTest;
            using (FormReport report = new FormReport(mainTest))
            {
                report.ShowDialog();
            }

            // The end time is read from the server through the main test's two service URLs. It is
            // set before the save, so the delivered file holds it.
            testSet.DateEnded = AppContext.Current.GetServerNow(mainTest.ServiceUrl1, mainTest.ServiceUrl2);
            string path;
            try
            {
                // The save returns the file's path, which TestCompleted reads back for the upload.
                path = _testSetManager.SaveTestSetToDelivery(testSet);
            }
            catch (Exception e)
            {
                LogManager.Error("The test set could not be saved into the delivery folder.", e);
                AppMessageBox.Show(string.Format(Resources.MSG_CommunicationError_Save, Environment.NewLine),
                    Resources.MSG_CommunicatinErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // With no saved file, nothing is uploaded.
                return;
            }
            TestCompleted(testSet, mainTest, path);
        }

        // sends the saved test set; when the server can't take it, it stays in the delivery folder for the administrator
        private void TestCompleted(TestSet testSet, Test mainTest, string path)
        {
            AppMessageBox.Show(Resources.MSG_TestingDone_Send, Resources.MSG_TestingDone_Send_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                ITestService service = AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutHigh, mainTest.ServiceUrl1, mainTest.ServiceUrl2);
                // The saved file's text is uploaded under the test key and student key.
                service.UploadTestSet(testSet.TestKey, testSet.StudentKey, File.ReadAllText(path));
                // The delivered file is marked Sent only after the upload returns. Any exception
                // before this leaves the file as it was saved.
                TestSetUtil.ResetTestSet(path, TestSetDeliveryState.Sent, string.Empty, ReflectionSerializationFormat.Test);

                AppMessageBox.Show(string.Format(Resources.MSG_TestingDone_Sent, Environment.NewLine),
                    Resources.MSG_TestingDone_Send_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                LogManager.Error("Error attempting to send data to application service.", e);
                AppMessageBox.Show(string.Format(Resources.MSG_CommunicationError_Send, Environment.NewLine),
                    Resources.MSG_CommunicatinErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public void ExitApplication()
        {
            // Emptying the queue stops the loop in RunCommands after the running command, which
            // then closes the background form.
            TestSetCommands.Clear();
        }
    }
}
