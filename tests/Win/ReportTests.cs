/*
 * Drives the end of a student's test set through the Windows client, with the test server fixture
 * behind it. CalculateResults scores a hand-built test under each evaluation type. FormReport is
 * shown and the page text it built is checked. ShowResults saves the finished set into the
 * delivery folder and uploads it, and a whole Application.Run shows whether the program ends or
 * returns to the welcome screen. StudentDriver handlers registered with On answer each form as it
 * appears while the action passed to Run executes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.TestServer;
using Zenritro.ZENLELIX.Tests.Server;
using Zenritro.ZENLELIX.Win;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Properties;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// The end of a test set: scoring, the report, saving into the delivery folder and sending, the end of the run.
    /// </summary>
    [Collection("Repository")]
    public class ReportTests : IClassFixture<TestServerFixture>
    {
        /// <summary>
        /// Shared test server; uploads it accepts land under its DataFolder.
        /// </summary>
        private readonly TestServerFixture _server;

        public ReportTests(TestServerFixture server)
        {
            _server = server;
            // xUnit builds a new instance for every test, so each test starts from cleared
            // folders.
            StudentDriver.ClearFolders();
        }

        // A test of 2-point questions: right, wrong, partly right (one of two right choices), unanswered, an open answer
        // and, in a sub-testlet, a right one; each wrong choice is a distractor of weight 1.
        private static Test ScoredTest(EvaluationType evaluationType)
        {
            Test test = TestBuilder.NewTest(new[] { Choice(TestAnswerType.RadioBox, 0), Choice(TestAnswerType.RadioBox, 1),
                Choice(TestAnswerType.CheckBox, 0), Choice(TestAnswerType.RadioBox),
                TestBuilder.Task(TestTaskType.Open, "Why?", null, TestAnswerType.MultilineTextBox, string.Empty) });
            // Makes B a second right choice of the check-box task, so marking only A is half
            // right; B keeps the distractor weight it got while it was still wrong.
            test.Testlet.TestTasks[2].TestQuestions[0].TestAnswers[1].Answer.IsCorrect = true;
            // The open answer is filled in, yet it must still end with no points.
            test.Testlet.TestTasks[4].TestQuestions[0].TestAnswers[0].AnsweredValue = "Because.";
            var child = new Testlet { Guid = Guid.NewGuid() };
            child.TestTasks.Add(Choice(TestAnswerType.RadioBox, 0));
            test.Testlet.Testlets.Add(child);
            // Linking runs only after the sub-testlet is added, so the whole tree is covered.
            TestBuilder.Link(test.Testlet, test);
            test.EvaluationType = evaluationType;
            return test;
        }

        // a choice of A (right), B and C
        private static TestTask Choice(TestAnswerType type, params int[] marked)
        {
            TestTask task = TestBuilder.Task(TestTaskType.Basic, "Choose", null, type, "A", "B", "C");
            TestQuestion question = task.TestQuestions[0];
            question.PointsPositive = 2;
            foreach (TestAnswer answer in question.TestAnswers.Where(a => !a.Answer.IsCorrect))
            {
                answer.Answer.Distractor = 1;
            }
            // Indexes follow the A, B, C order; passing none leaves the question unanswered.
            foreach (int index in marked)
            {
                question.TestAnswers[index].AnsweredValue = true;
            }
            return task;
        }

        /// <summary>
        /// Expected values are tasks 0 to 3, then the sub-testlet task. Under Distractor the wrong
        /// B gives 0 minus its weight 1, so -1. The check box with one of two right choices gets 2
        /// × 1/2 = 1 under the relative and distractor rules, but 0 when only a fully correct
        /// answer counts.
        /// </summary>
        [Theory]
        [InlineData(EvaluationType.OnlyCorrectAnswer, new[] { 2, 0, 0, 0, 2 })]
        [InlineData(EvaluationType.RelativeSubstractPoints, new[] { 2, 0, 1, 0, 2 })]
        [InlineData(EvaluationType.Distractor, new[] { 2, -1, 1, 0, 2 })]
        public void EachScoredQuestionOfTheSetGetsThePointsOfTheTestsEvaluation(EvaluationType evaluationType, int[] expected)
        {
            Test test = ScoredTest(evaluationType);

            new CommandContext(false).CalculateResults(test.TestSet);

            // Open tasks are left out and the sub-testlet's task is appended, giving the five
            // values in the order of expected.
            var scored = test.Testlet.TestTasks.Where(t => t.Type != TestTaskType.Open).Concat(test.Testlet.Testlets[0].TestTasks);
            Assert.Equal(expected.Select(points => (decimal?)points), scored.Select(t => t.TestQuestions[0].QuestionPoints));
            // An open question is not scored at all, so its points stay null rather than 0.
            Assert.Null(test.Testlet.TestTasks.Single(t => t.Type == TestTaskType.Open).TestQuestions[0].QuestionPoints);
        }

        [Fact]
        public void ReportWaitsForTheTestTimeThenShowsTheScores()
        {
            Test test = ScoredTest(EvaluationType.OnlyCorrectAnswer);
            // 1.5 seconds of test time keeps the timer panel up long enough for the handler to see
            // it before the scores appear.
            test.Duration = TimeSpan.FromSeconds(1.5);
            new CommandContext(false).CalculateResults(test.TestSet);
            bool waited = false, shown = false;
            string report = null;
            var driver = new StudentDriver().On<FormReport>(form =>
            {
                var browser = StudentDriver.Find<WebBrowser>(form, "webBrowserReport");
                // Read at once when the form opens, before the test time runs out.
                waited = StudentDriver.Find<Control>(form, "panelTimer").Visible && !browser.Visible;
                // Polls, with a limit of 10, until the browser is visible and the close button is
                // enabled.
                shown = StudentDriver.Wait(() => browser.Visible && StudentDriver.Find<Control>(form, "buttomClose").Enabled, 10);
                // Mono's WebBrowser keeps no document: the page is read where the form filled it
                report = (string)typeof(FormReport).GetField("m_body", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                // Closing lets ShowDialog return, so Run can finish.
                form.Close();
            });

            driver.Run(() => new FormReport(test).ShowDialog());

            Assert.True(waited);
            Assert.True(shown);
            // The six questions split into 2 and 4: the two that scored full points and the other
            // four, the open one included.
            Assert.Contains("Respostas certas: <b>2</b>", report);
            Assert.Contains("Respostas erradas: <b>4</b>", report);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FinishedTestSetIsSavedIntoDeliveryAndSentUnlessTheServerRefusesIt(bool accepted)
        {
            // Imports the campaign from the server into the repository, so pupil 2's set can be
            // found there.
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            string[] pupil = DataGenerator.Pupils[2];
            var manager = TestSetManagerFactory.Factory().CreateTestSetManager();
            TestSet testSet = manager.LoadTestSetFromRepository(manager.FindTestSetsInRepository(pupil[0]).Single(), pupil[1]);
            // A wrong student key makes the server refuse the upload; the set was already loaded
            // with the right key.
            testSet.StudentKey = accepted ? pupil[1] : "WRONG1";
            testSet.DateStarted = DateTime.Now;
            // ShowResults takes no test set, so the set is opened into AppContext.Current first.
            AppContext.Current.OpenTestSet(testSet);
            var context = new CommandContext(false);
            context.CalculateResults(testSet);
            var driver = new StudentDriver().On<FormReport>(form => form.Close());

            driver.Run(context.ShowResults);

            // Delivery layout: the campaign id in invariant digits as folder, then TestSet_ plus
            // the test key.
            string delivered = Path.Combine(AppContext.Current.DeliveryPath, DataGenerator.CampaignId.ToString(CultureInfo.InvariantCulture), "TestSet_" + pupil[0] + ".xml");
            TestSet.TestSetXmlHeader header = TestSet.TestSetXmlHeader.LoadFromFile(delivered);
            // A refused upload leaves the state Unknown, while the file is delivered either way.
            Assert.Equal(accepted ? TestSetDeliveryState.Sent : TestSetDeliveryState.Unknown, header.DeliveryState);
            Assert.NotEqual(DateTime.MinValue, header.DateEnded);
            // The server fixture writes each accepted upload into its uploads folder, named by
            // test key.
            Assert.Equal(accepted, File.Exists(Path.Combine(_server.DataFolder, TestServiceStandIn.UploadsFolder, pupil[0] + ".xml")));
            // First the send notice, then the outcome; both texts take a line break as argument 0.
            Assert.Equal(new[] { Resources.MSG_TestingDone_Send,
                string.Format(accepted ? Resources.MSG_TestingDone_Sent : Resources.MSG_CommunicationError_Send, Environment.NewLine) }, driver.Messages);
        }

        /// <summary>
        /// Only ContinueFromStart brings the welcome screen back after the report. A desktop gadget
        /// leaves a normal run at one welcome screen.
        /// </summary>
        [Theory]
        [InlineData(false, 1, false)]
        [InlineData(true, 2, false)]
        [InlineData(false, 1, true)]
        public void RunEndsOrReturnsToTheWelcomeScreenAfterTheResults(bool continueFromStart, int welcomeScreens, bool desktopGadget)
        {
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            // The window runs from five days ago to five days ahead, so the set opens today.
            StudentDriver.AddTestSet(_server, "RUN001", -5, 5, testSet =>
            {
                testSet.MainTest.ContinueFromStart = continueFromStart;
                if (desktopGadget)
                    testSet.MainTest.Gadgets.Add(new Gadget { Name = "Calculator", Type = GadgetType.Windows });
            });
            int opened = 0;
            var driver = new StudentDriver()
                .On<FormWelcome>(form =>
                {
                    // Post-increment: the first welcome screen logs in, and any later one cancels,
                    // which ends the loop.
                    if (opened++ == 0)
                        StudentDriver.Login(form, "RUN001", "K7M2P9");
                    else
                        StudentDriver.Find<Button>(form, "btnCancel").PerformClick();
                })
                .On<FormTestInfo>(form => form.AcceptButton.PerformClick())
                .On<FormTest>(form => StudentDriver.Find<Button>(form, "btnAbort").PerformClick())
                .On<FormReport>(form => form.Close());

            // The full message loop, with CommandContext as the application context.
            driver.Run(() => Application.Run(new CommandContext(false)));

            Assert.Equal(welcomeScreens, driver.Shown.OfType<FormWelcome>().Count());
            Assert.Single(driver.Shown.OfType<FormReport>());
            // Even an aborted test leaves its set in the delivery folder.
            Assert.True(File.Exists(Path.Combine(AppContext.Current.DeliveryPath, DataGenerator.CampaignId.ToString(CultureInfo.InvariantCulture), "TestSet_RUN001.xml")));
        }
    }
}
