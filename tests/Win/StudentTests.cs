/*
 * Drives the student's welcome screen through the Windows client, with the test server fixture
 * behind it. It covers finding a typed test key and choosing between campaigns, logging in, and
 * refusing wrong keys, closed date windows and other model versions. It also covers fetching
 * unknown keys from the server, loading tutorial and trial sets, and uploading finished sets in
 * the background. Each test prepares the repository, registers handlers for the forms it expects
 * and calls OpenWelcome, whose CommandContext shows what was queued. A loaded set queues exactly
 * one RunTestSetCommand, and a refusal leaves the queue empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.TestServer;
using Zenritro.ZENLELIX.Tests.Server;
using Zenritro.ZENLELIX.Win;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Code.TestSetCommand;
using Zenritro.ZENLELIX.Win.Properties;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// The student's side from the external run up to the tests: the welcome screen finds, fetches and loads a test set.
    /// </summary>
    [Collection("Repository")]
    public class StudentTests : IClassFixture<TestServerFixture>
    {
        private readonly TestServerFixture _server;

        public StudentTests(TestServerFixture server)
        {
            _server = server;
            // xUnit builds a new instance for every test, so each test starts from cleared
            // folders.
            StudentDriver.ClearFolders();
        }

        /// <summary>
        /// The tests read field 0 as the test key, 1 as the student key, and 2 and 3 as the two
        /// parts of the shown name.
        /// </summary>
        private static string Pupil(int index, int field)
        {
            return DataGenerator.Pupils[index][field];
        }

        private static string Campaign()
        {
            // Repository folder of the imported campaign, named by its id in invariant digits.
            return Path.Combine(AppContext.Current.RepositoryPath, DataGenerator.CampaignId.ToString(CultureInfo.InvariantCulture));
        }

        [Fact]
        public void TypedTestKeyIsFoundInTheRepositoryAndTheCampaignIsChosen()
        {
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            var manager = TestSetManagerFactory.Factory().CreateTestSetManager();
            // A second campaign with the next id gets a copy of pupil 0's set, so the typed key is
            // found twice and a choice must be offered.
            long autumnId = DataGenerator.CampaignId + 1;
            string autumn = Path.Combine(AppContext.Current.RepositoryPath, autumnId.ToString(CultureInfo.InvariantCulture));
            Directory.CreateDirectory(autumn);
            File.Copy(Path.Combine(Campaign(), "TestSet_" + Pupil(0, 0) + ".xml"), Path.Combine(autumn, "TestSet_" + Pupil(0, 0) + ".xml"));
            // The name registered here is the one the list shows for the new campaign.
            manager.CreateOrUpdateTestCampaignContainerInfoInRepository(new TestCampaignContainerInfo { TestCampaignContainerId = autumnId, TestCampaignContainerName = "Autumn tests" });
            string[] offered = null;
            string student = null;

            var driver = new StudentDriver()
                .On<SelectCampaign>(form =>
                {
                    var list = form.Controls.OfType<ListBox>().Single();
                    offered = list.Items.Cast<object>().Select(item => list.GetItemText(item)).ToArray();
                    // Index 0 picks the first entry offered, which is the new campaign.
                    list.SelectedIndex = 0;
                    form.AcceptButton.PerformClick();
                })
                .On<FormWelcome>(form =>
                {
                    // The lookup and the campaign choice must happen while the text is set,
                    // because the next line already reads the student's name.
                    StudentDriver.Find<TextBox>(form, "tbTestKey").Text = Pupil(0, 0);
                    student = StudentDriver.Find<Label>(form, "lblStudentLogin").Text;
                    StudentDriver.Find<Button>(form, "btnCancel").PerformClick();
                });
            CommandContext context = StudentDriver.OpenWelcome(driver);

            // Names are offered in this order: the registered one before the imported one.
            Assert.Equal(new[] { "Autumn tests", "Spring tests 2026" }, offered);
            Assert.Equal(Pupil(0, 2) + " " + Pupil(0, 3), student);
            // Cancel leaves nothing queued.
            Assert.Empty(context.TestSetCommands);
        }

        [Fact]
        public void LoginLoadsTheTestSetTellsTheServerAndQueuesTheTests()
        {
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            var driver = new StudentDriver().On<FormWelcome>(form => StudentDriver.Login(form, Pupil(2, 0), Pupil(2, 1)));

            CommandContext context = StudentDriver.OpenWelcome(driver);

            // The only box is the identity check, filled with the pupil's name.
            Assert.Equal(string.Format(Resources.MSG_ConfirmIdentity, Pupil(2, 2) + " " + Pupil(2, 3)), Assert.Single(driver.Messages));
            TestSet testSet = AppContext.Current.CurrentTestSet;
            Assert.Equal(Pupil(2, 1), testSet.StudentKey);
            // The image of the image-map task must be loaded with the set.
            Assert.NotNull(testSet.MainTest.Testlet.TestTasks.Single(t => t.Type == TestTaskType.ImageMap).Task.ResourcePost.Image);
            // The server's times file must hold an OpenTest line with the test key, the student
            // key and the main test's Guid.
            Assert.Contains(File.ReadAllLines(Path.Combine(_server.DataFolder, TestServiceStandIn.TimesFile)),
                line => line.StartsWith("OpenTest " + Pupil(2, 0) + " " + Pupil(2, 1) + " " + testSet.MainTest.Guid, StringComparison.Ordinal));
            Assert.IsType<RunTestSetCommand>(Assert.Single(context.TestSetCommands));
        }

        /// <summary>
        /// First case: the right key with the agreement box unticked is refused without any box. A
        /// wrong key and a four-character key each get their own box.
        /// </summary>
        [Theory]
        [InlineData("K7M2P9", false, "")]
        [InlineData("WRONG1", true, "MSG_TestCannotBeOpened")]
        [InlineData("K7M2", true, "MSG_Password_BedLength")]
        public void WrongKeyOrUntickedBoxIsRefused(string studentKey, bool agree, string message)
        {
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            var driver = new StudentDriver().On<FormWelcome>(form => StudentDriver.Login(form, Pupil(0, 0), studentKey, agree));

            CommandContext context = StudentDriver.OpenWelcome(driver);

            // An empty name means no box is expected; otherwise the resource text gets a line
            // break as argument 0.
            Assert.Equal(message.Length == 0 ? new string[0] : new[] { string.Format(Resources.ResourceManager.GetString(message), Environment.NewLine) }, driver.Messages);
            Assert.Null(AppContext.Current.CurrentTestSet);
            Assert.Empty(context.TestSetCommands);
        }

        [Fact]
        public void UnknownTestKeyIsFetchedFromTheServerAndLoaded()
        {
            // Nothing is imported, so the key is unknown locally and must come from the server.
            var driver = new StudentDriver().On<FormWelcome>(form => StudentDriver.Login(form, Pupil(2, 0), Pupil(2, 1)));

            CommandContext context = StudentDriver.OpenWelcome(driver);

            // The fetched set is stored in the campaign folder before it loads.
            Assert.True(File.Exists(Path.Combine(Campaign(), "TestSet_" + Pupil(2, 0) + ".xml")));
            Assert.Equal(Pupil(2, 0), AppContext.Current.CurrentTestSet.TestKey);
            Assert.IsType<RunTestSetCommand>(Assert.Single(context.TestSetCommands));
        }

        [Theory]
        [InlineData("btnTutorial", DataGenerator.TutorialTestKey)]
        [InlineData("btnTrial", DataGenerator.TrialKey)]
        public void TutorialOrTrialTestIsLoaded(string button, string testKey)
        {
            // Both the campaign and the tutorial container are imported.
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            StudentDriver.Import(_server, DataGenerator.TutorialId);
            var driver = new StudentDriver()
                .On<SelectTutorial>(form =>
                {
                    var list = form.Controls.OfType<ListBox>().Single();
                    list.SelectedIndex = list.FindStringExact("Tutorial");
                    form.AcceptButton.PerformClick();
                })
                .On<FormWelcome>(form =>
                {
                    StudentDriver.Find<Button>(form, button).PerformClick();
                    // If the button left the welcome screen open, Cancel closes it so OpenWelcome
                    // returns.
                    if (form.Visible)
                    {
                        StudentDriver.Find<Button>(form, "btnCancel").PerformClick();
                    }
                });

            CommandContext context = StudentDriver.OpenWelcome(driver);

            Assert.Equal(testKey, AppContext.Current.CurrentTestSet.TestKey);
            Assert.IsType<RunTestSetCommand>(Assert.Single(context.TestSetCommands));
        }

        [Fact]
        public void FinishedTestSetsAreSentInTheBackground()
        {
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            var manager = TestSetManagerFactory.Factory().CreateTestSetManager();
            TestSet finished = manager.LoadTestSetFromRepository(manager.FindTestSetsInRepository(Pupil(1, 0)).Single(), Pupil(1, 1));
            finished.StudentKey = Pupil(1, 1);
            // Giving the set both a start and an end date saves it to delivery as finished.
            finished.DateStarted = finished.DateEnded = DateTime.Now;
            string path = manager.SaveTestSetToDelivery(finished);
            string uploaded = Path.Combine(_server.DataFolder, TestServiceStandIn.UploadsFolder, Pupil(1, 0) + ".xml");
            // The current user set here has, as password, the MD5 hash of the reversed login.
            AppContext.Current.CurrentUser = new Person { Login = DataGenerator.Redizo.ToString(CultureInfo.InvariantCulture),
                Password = Encryption.HashString(StringHelper.ReverseString(DataGenerator.Redizo.ToString(CultureInfo.InvariantCulture)), Encryption.HashAlgorithmType.MD5) };
            bool sent = false;
            var driver = new StudentDriver().On<FormWelcome>(form =>
            {
                // Sending must finish while the welcome screen is still open: the upload exists
                // and the delivered header says Sent.
                sent = StudentDriver.Wait(() => File.Exists(uploaded) && TestSet.TestSetXmlHeader.LoadFromFile(path).DeliveryState == TestSetDeliveryState.Sent);
                StudentDriver.Find<Button>(form, "btnCancel").PerformClick();
            });

            StudentDriver.OpenWelcome(driver);

            Assert.True(sent);
        }

        [Fact]
        public void CancelEndsTheProgram()
        {
            // Cancel on the first screen ends Application.Run without any other form.
            var driver = new StudentDriver().On<FormWelcome>(form => StudentDriver.Find<Button>(form, "btnCancel").PerformClick());

            driver.Run(() => Application.Run(new CommandContext(false)));

            Assert.Single(driver.Shown.OfType<FormWelcome>());
        }

        /// <summary>
        /// Days are relative to today: a window not yet open, one around today and one already
        /// over. Only the middle one opens.
        /// </summary>
        [Theory]
        [InlineData(1, 10, false)]
        [InlineData(-5, 5, true)]
        [InlineData(-10, -1, false)]
        public void TestSetOpensOnlyInsideTheCampaignDates(int startDays, int endDays, bool opens)
        {
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            TestSet added = StudentDriver.AddTestSet(_server, "DATE01", startDays, endDays);
            var driver = new StudentDriver().On<FormWelcome>(form => StudentDriver.Login(form, "DATE01", "K7M2P9"));

            CommandContext context = StudentDriver.OpenWelcome(driver);

            // Opening means one queued command; a refusal instead shows the date-window box with
            // both dates as dd-MM-yyyy.
            Assert.Equal(opens, context.TestSetCommands.Count == 1);
            Assert.Equal(opens, !driver.Messages.Contains(string.Format(Resources.MSG_Err_NoValidWindowOpen, Environment.NewLine,
                added.Campaign.DateStarted.ToString("dd-MM-yyyy"), added.Campaign.DateEnded.ToString("dd-MM-yyyy"))));
        }

        [Theory]
        [InlineData("4.3.0.0", "MSG_XmlFileIsOld")]
        [InlineData("5.0.0.0", "MSG_XmlFileIsNewer")]
        public void TestSetOfAnotherModelVersionIsRefused(string version, string message)
        {
            StudentDriver.Import(_server, DataGenerator.CampaignId);
            StudentDriver.AddTestSet(_server, "VERS01", -5, 5, testSet => testSet.Version = version);
            var driver = new StudentDriver().On<FormWelcome>(form => StudentDriver.Login(form, "VERS01", "K7M2P9"));

            CommandContext context = StudentDriver.OpenWelcome(driver);

            // Argument 0 is a line break, 1 is empty, 2 is the set's version and 3 is the expected
            // one.
            Assert.Equal(string.Format(Resources.ResourceManager.GetString(message), Environment.NewLine, string.Empty, version, TestSet.ExpectedModelVersion),
                Assert.Single(driver.Messages));
            Assert.Null(AppContext.Current.CurrentTestSet);
            Assert.Empty(context.TestSetCommands);
        }
    }
}
