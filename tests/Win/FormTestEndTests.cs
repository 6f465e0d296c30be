/*
 * Drives the student program against a test server run for the class. The first test follows a
 * served test set from login to its end; the second tries the ways a running test can and cannot
 * be ended. StudentDriver answers each form as it opens, using the handler registered for that
 * form's type. FormTestDriver queues the answers to message boxes before each action and records
 * what the boxes showed. Afterwards the server's times file is read to confirm that the end
 * reached it. Being in the Repository collection keeps these tests from running in parallel with
 * other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.TestServer;
using Zenritro.ZENLELIX.Tests.Server;
using Zenritro.ZENLELIX.Win;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Code.TestSetCommand;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// Tests against the test server stand-in: a served test set taken from the welcome screen to its end, and the end of a
    /// test, which only the abort button brings after the pupil confirms, and which the server hears of.
    /// </summary>
    [Collection("Repository")]
    public class FormTestEndTests : IClassFixture<TestServerFixture>
    {
        private readonly TestServerFixture _server;

        public FormTestEndTests(TestServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void PupilTakesTheServedTestFromTheWelcomeScreenThroughItsInformationToItsEnd()
        {
            // Clears the local folders and imports the campaign from the server, so the welcome
            // screen can find the pupils.
            StudentDriver.ClearFolders();
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            // the pupil whose test has no script task: that one needs Internet Explorer 10
            string[] pupil = DataGenerator.Pupils[2];
            var controls = new List<string>();
            var driver = new StudentDriver()
                .On<FormWelcome>(form => StudentDriver.Login(form, pupil[0], pupil[1]))
                .On<FormTestInfo>(form => StudentDriver.Find<Button>(form, "btnOK").PerformClick())
                .On<FormTest>(form =>
                {
                    Control answerArea = StudentDriver.Find<Panel>(form, "panelCompositeTask");
                    // Clicks next until the form is disposed or has a result, recording the type
                    // name of the control shown in the answer panel for each task.
                    while (!form.IsDisposed && form.DialogResult == DialogResult.None)
                    {
                        controls.Add(answerArea.Controls[0].GetType().Name);
                        StudentDriver.Find<Button>(form, "btnNextTest").PerformClick();
                    }
                });

            driver.Run(() =>
            {
                var context = new CommandContext(false);
                // Runs the queued commands in order. The second must be a RunTestSetCommand, and
                // running it brings up the forms answered by the handlers above.
                context.TestSetCommands.Dequeue().Execute(context);
                Assert.IsType<RunTestSetCommand>(context.TestSetCommands.Peek());
                context.TestSetCommands.Dequeue().Execute(context);
            });

            Assert.Equal(new[] { "ucAsnwerList", "ucAsnwerList", "PictureMap", "OpenAnswer", "CompositeTask" }, controls);
            // A DateEnded other than the default shows that the test was ended.
            Assert.NotEqual(default(DateTime), AppContext.Current.CurrentTestSet.MainTest.DateEnded);
        }

        [Fact]
        public void TestEndsByAbortAfterTheConfirmationClosingOtherwiseIsRefusedAndTheServerHearsOfTheEnd()
        {
            Test test = TestBuilder.Sample(_server.Url);
            // The confirmation text expected each time the pupil tries to end the test.
            string confirm = string.Format(Resources.MSG_ConfirmTerminating, Resources.UI_TestTest_Short_2Case);

            FormTestDriver driver = FormTestDriver.Run(test, d =>
            {
                // Answering No to the confirmation leaves the test running.
                d.Answer(DialogResult.No);
                d.Click("btnAbort");
                Assert.False(d.Ended);

                // Closing the form asks for confirmation twice. Yes and then No leaves the form
                // open and visible.
                d.Answer(DialogResult.Yes, DialogResult.No);
                d.Form.Close();
                d.Pump();
                Assert.False(d.Ended);
                Assert.True(d.Form.Visible);

                // Abort with two Yes answers ends the test, and OK answers the end message.
                d.Answer(DialogResult.Yes, DialogResult.Yes, DialogResult.OK);
                d.Click("btnAbort");
                Assert.True(d.Ended);
            });

            Assert.Equal(DialogResult.OK, driver.Result);
            // Five confirmations: one for the refused abort, two for the refused close and two for
            // the final abort, followed by the end message.
            Assert.Equal(new[] { confirm, confirm, confirm, confirm, confirm, Resources.MSG_TestTestEnded_Title }, driver.Boxes);
            Assert.Contains(File.ReadAllLines(Path.Combine(_server.DataFolder, TestServiceStandIn.TimesFile)),
                line => line.Contains("EndTest") && line.Contains(test.Guid.ToString()));
        }
    }
}
