/*
 * Tests of the administrator's station drive AppSettingsForm through AdminDriver, which runs the
 * form on its own thread, answers its dialogs and keeps the message boxes, offered batch names and
 * info text it saw; the assertions then check the grids, the repository, the delivery folder and
 * the server's data folder. Some tests call the business classes directly (TestStationsGroup,
 * ProxyClient, BatchDownloader, TestUploader) without the form. Every test starts and ends with
 * AdminDriver.Clean, which empties the program's folders, deletes the saved stations file and logs
 * the user out, so no test sees another's files or login. The xUnit collection keeps these tests
 * from running in parallel with other tests of the same collection, which share those folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Business.Utility;
using Zenritro.ZENLELIX.TestServer;
using Zenritro.ZENLELIX.Tests.Server;
using Zenritro.ZENLELIX.Win.Code;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Tests.Win
{
    // The jobs of the administrator's station (AppSettingsForm) against the test server stand-in.
    [Collection("Repository")]
    public class AdminTests : IClassFixture<TestServerFixture>, IDisposable
    {
        /// <summary>
        /// Fixture shared by the whole class; its DataFolder holds the server's batches, the
        /// uploads folder and the times file that the assertions read.
        /// </summary>
        private readonly TestServerFixture _server;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named scratch
        /// folder; Dispose deletes it.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "zenlelix-admin-" + Guid.NewGuid().ToString("N"));

        public AdminTests(TestServerFixture server)
        {
            _server = server;
            // Cleaning before the test as well as after it means files left by an aborted run
            // cannot change the counts and key lists asserted below.
            AdminDriver.Clean();
            Directory.CreateDirectory(_temp);
            // Uploads are deleted here so an upload assertion sees only files this test sent.
            string uploads = Path.Combine(_server.DataFolder, TestServiceStandIn.UploadsFolder);
            if (Directory.Exists(uploads))
            {
                Directory.Delete(uploads, true);
            }
        }

        public void Dispose()
        {
            AdminDriver.Clean();
            Directory.Delete(_temp, true);
        }

        /// <summary>
        /// Returns the first-cell key of each row, sorted ordinally, so comparisons do not depend
        /// on the grid's row order.
        /// </summary>
        private static string[] Keys(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(AdminDriver.Key).OrderBy(k => k, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Invariant culture keeps the campaign folder name the same whatever the thread's culture
        /// is.
        /// </summary>
        private static readonly string Campaign = DataGenerator.CampaignId.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// Sorted ordinally so it can be compared with Keys directly. AllKeys appends the tutorial
        /// key without re-sorting, so comparing it with Keys passes only while the tutorial key
        /// sorts after every campaign key.
        /// </summary>
        private static readonly string[] CampaignKeys = DataGenerator.Pupils.Select(p => p[0]).Concat(new[] { DataGenerator.TrialKey }).OrderBy(k => k, StringComparer.Ordinal).ToArray();
        private static readonly string[] AllKeys = CampaignKeys.Concat(new[] { DataGenerator.TutorialTestKey }).ToArray();

        private static IList<DataXmlHeader> Delivered()
        {
            // Reads the headers of the test sets currently in the local delivery folder.
            return TestSetUtil.CreateList(AppContext.Current.DeliveryPath, true, false);
        }

        [Fact]
        public void LoginRefusesAWrongPasswordAndCancellingItClosesTheStation()
        {
            // The first password fails, and its error box is recorded and answered; the driver
            // then fills the next password and the login succeeds, so exactly one box is expected.
            AdminDriver driver = AdminDriver.Run(d =>
            {
                Assert.True(AppContext.Current.IsUserLogged);
                Assert.True(d.Find<Button>("btnCachingBatch").Enabled);
            }, d =>
            {
                d.Passwords.Clear();
                d.Passwords.Enqueue("wrong");
                d.Passwords.Enqueue("admin");
            });
            Assert.Contains(Resources.MSG_Error + ": " + Resources.MSG_LoginFailed, driver.Boxes);
            Assert.Equal(1, driver.Boxes.Count);

            // Logging out first forces the second station to ask for a login. With no passwords
            // queued, the driver cancels it, and the form closes before its steps can run.
            AppContext.LogoutUser();
            bool opened = false;
            AdminDriver.Run(d => opened = true, d => d.Passwords.Clear());
            Assert.False(opened);
            Assert.False(AppContext.Current.IsUserLogged);
        }

        [Fact]
        public void BatchIsOfferedOnOpeningAndOnRequestAndDownloadedIntoTheRepository()
        {
            AdminDriver driver = AdminDriver.Run(d =>
            {
                // The batch offered on opening was declined because TakeOfferedBatch is still
                // false, so the grid starts empty; the click offers it again and takes it, which
                // is why Offered holds the name twice.
                Assert.Equal(0, d.Find<DataGridView>("dataGridView1").RowCount);
                d.TakeOfferedBatch = true;
                d.Click("btnCachingBatch_Click");
                Assert.Equal(AllKeys, Keys(d.Find<DataGridView>("dataGridView1")));
            });

            Assert.Equal(new[] { "Spring tests 2026", "Spring tests 2026" }, driver.Offered);
            // The count box reports the campaign's test sets and one tutorial.
            Assert.Contains(Resources.MSG_InfoTestSetsCount_Title + ": " + string.Format(Resources.MSG_InfoTestSetsTutorialsCount, CampaignKeys.Length, 1), driver.Boxes);
            var manager = TestSetManagerFactory.Factory().CreateTestSetManager();
            TestSet testSet = manager.LoadTestSetFromRepository(manager.FindTestSetsInRepository("EF34GH").Single(), "R4T8W2");
            Assert.Equal("Svobodova", testSet.Student.LastName);
            // A ResetBatchDownloadTime line in the server's times file shows the download reached
            // the server.
            Assert.Contains(File.ReadAllLines(Path.Combine(_server.DataFolder, TestServiceStandIn.TimesFile)), l => l.StartsWith("ResetBatchDownloadTime", StringComparison.Ordinal));
        }

        [Fact]
        public void TutorialIsDownloaded()
        {
            AdminDriver driver = AdminDriver.Run(d =>
            {
                d.Click("btnDownloadTutorial_Click");
                Assert.Equal(new[] { DataGenerator.TutorialTestKey }, Keys(d.Find<DataGridView>("dataGridView1")));
            });

            // Only the tutorial count is reported, and its test set file is written into the
            // repository.
            Assert.Contains(Resources.MSG_InfoTestSetsCount_Title + ": " + string.Format(Resources.MSG_InfoTutorialCount, 1), driver.Boxes);
            Assert.True(File.Exists(Path.Combine(AppContext.Current.RepositoryPath, "13", "TestSet_TUT001.xml")));
        }

        [Fact]
        public void TutorialIsImportedAndExportedTestsImportBackIntoTheRepository()
        {
            string tutorial = Path.Combine(_temp, "Tutorial.lopc");
            // A tutorial batch file from the server's batches folder is copied under the file name
            // the import expects.
            File.Copy(Path.Combine(_server.DataFolder, TestServiceStandIn.BatchesFolder, "13.xml"), tutorial);
            string exported = Path.Combine(_temp, "ExportedTests.zip");
            string firstTests = Path.Combine(_temp, "FirstTests.lotc");
            string tests = Path.Combine(_temp, "Tests.lotc");

            AdminDriver.Run(d =>
            {
                // The string array is wrapped in an object array so it reaches ImportTutorial as
                // its single argument; passed alone, params would spread its elements as separate
                // arguments.
                d.Call("ImportTutorial", new object[] { new[] { tutorial } });
                Assert.Equal(new[] { DataGenerator.TutorialTestKey }, Keys(d.Find<DataGridView>("dataGridView1")));

                d.TakeOfferedBatch = true;
                d.Click("btnCachingBatch_Click");
                var grid = d.Find<DataGridView>("dataGridView1");
                // the campaign in two archives, imported together in place of the tests there (the box to delete them is checked)
                d.Select(grid, row => AdminDriver.Key(row) == CampaignKeys[0]);
                d.Call("ExportTests", _temp);
                // ExportTests always writes ExportedTests.zip into the given folder, so each
                // archive is renamed before the next export writes the same name.
                File.Move(exported, firstTests);
                d.Select(grid, row => AdminDriver.Key(row) != DataGenerator.TutorialTestKey && AdminDriver.Key(row) != CampaignKeys[0]);
                d.Call("ExportTests", _temp);
                File.Move(exported, tests);

                // With the repository deleted, only the two imported archives can rebuild it; the
                // tutorial was never exported, so it is absent from the expected keys.
                Directory.Delete(AppContext.Current.RepositoryPath, true);
                d.Call("ImportTests", new object[] { new[] { firstTests, tests } });
                Assert.Equal(CampaignKeys, Keys(grid));
            });

            var manager = TestSetManagerFactory.Factory().CreateTestSetManager();
            // After the import, a pupil's test set, the campaign's name and its resource file come
            // back from the archives.
            Assert.NotNull(manager.LoadTestSetFromRepository(manager.FindTestSetsInRepository("AB12CD").Single(), "K7M2P9"));
            Assert.Equal("Spring tests 2026", manager.GetTestCampaignContainerInfoFromRepository(DataGenerator.CampaignId).TestCampaignContainerName);
            Assert.True(File.Exists(Path.Combine(AppContext.Current.RepositoryPath, Campaign, Consts.Resource30FileName)));
        }

        [Fact]
        public void ExecutedTestsAreExportedAndImportedBackAsResults()
        {
            string exported = Path.Combine(_temp, "ExportedExecutedTests.zip");
            AdminDriver driver = AdminDriver.Run(d =>
            {
                // Finish needs the campaign's test sets in the repository, which the batch taken
                // on opening (set up below) provides.
                AdminDriver.Finish("AB12CD", "K7M2P9");
                AdminDriver.Finish("EF34GH", "R4T8W2");
                d.Click("refreshToolStripMenuItem_Click");
                var grid = d.Find<DataGridView>("dataGridView2");
                d.Select(grid, row => true);
                d.Call("ExportExecutedTests", _temp);

                // The delivery folder is deleted so the grid can show only test sets rebuilt from
                // the exported archive.
                Directory.Delete(AppContext.Current.DeliveryPath, true);
                d.Call("ImportExportedTestSets", new object[] { new[] { exported } });
                Assert.Equal(new[] { "AB12CD", "EF34GH" }, Keys(grid));
            }, d => d.TakeOfferedBatch = true);

            Assert.Contains(Resources.MSG_InfoTestSetsImportedCount_Title + ": " + StringHelper.Format(Resources.MSG_InfoTestSetsImportedCount, 2), driver.Boxes);
            // The station name written by Finish survives the export and import round trip.
            Assert.Equal(new[] { "PC01", "PC01" }, Delivered().Select(h => h.PcName));
        }

        [Fact]
        public void FinishedTestSetIsSentToTheServerAndMarkedSent()
        {
            AdminDriver driver = AdminDriver.Run(d =>
            {
                AdminDriver.Finish("AB12CD", "K7M2P9");
                d.Click("refreshToolStripMenuItem_Click");
                var grid = d.Find<DataGridView>("dataGridView2");
                d.Select(grid, row => true);
                d.Click("btnSendTests_Click");
                // The grid's delivery state cell changes to Sent, and so do the header on disk and
                // the copy uploaded to the server, named by its test key.
                Assert.Equal(TestSetDeliveryState.Sent.ToString(), grid.Rows[0].Cells["colDeliveryState"].Value);
            }, d => d.TakeOfferedBatch = true);

            Assert.Contains(Resources.MSG_TestingDone_Send_Title + ": " + string.Format(Resources.SendResultsTests, 1), driver.Boxes);
            DataXmlHeader sent = Delivered().Single();
            Assert.Equal(TestSetDeliveryState.Sent, sent.DeliveryState);
            Assert.Equal("AB12CD", TestSet.TestSetXmlHeader.LoadFromFile(Path.Combine(_server.DataFolder, TestServiceStandIn.UploadsFolder, "AB12CD.xml")).TestKey);
        }

        [Fact]
        public void UploaderSendsTheUnsentTestSetsAndKeepsTheRefusedOnes()
        {
            AdminDriver.Run(d =>
            {
                AdminDriver.Finish("AB12CD", "K7M2P9");
                // The second test set is saved under the key ZZ99ZZ; the server refuses it, so it
                // stays OK while AB12CD is sent.
                AdminDriver.Finish("EF34GH", "R4T8W2", "ZZ99ZZ");
            }, d => d.TakeOfferedBatch = true);
            // The uploader runs outside the form, so the admin is logged in directly with the
            // hashed password.
            Assert.True(AppContext.LoginUser(AdminDriver.Login, Encryption.HashString(DataGenerator.AdminPassword)));

            RunWorkerCompletedEventArgs completed = null;
            var done = new ManualResetEvent(false);
            var uploader = new TestUploader();
            // Completed signals the event; waiting at most 60 seconds keeps a stuck upload from
            // hanging the test, and Result is the number of test sets sent.
            uploader.Completed += (sender, e) => { completed = e; done.Set(); };
            uploader.DoWorkAsync();

            Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)));
            Assert.Null(completed.Error);
            Assert.Equal(1, completed.Result);
            // Ordering by key puts AB12CD (Sent) before ZZ99ZZ (OK).
            Assert.Equal(new[] { "Sent", "OK" }, Delivered().OrderBy(h => h.TestKey).Select(h => h.DeliveryState.ToString()));
            Assert.True(File.Exists(Path.Combine(_server.DataFolder, TestServiceStandIn.UploadsFolder, "AB12CD.xml")));
        }

        [Fact]
        public void StationsAreSavedAndTestsDistributedToThemAndCollectedBack()
        {
            string[] folders = { Path.Combine(_temp, "PC01"), Path.Combine(_temp, "PC02") };
            AdminDriver driver = AdminDriver.Run(d =>
            {
                // The stations grid is on the third tab. Each row is made current before its name
                // and folder are written, and the click saves both stations.
                d.Find<TabControl>("tabControl1").SelectedIndex = 2;
                var stations = d.Find<DataGridView>("dataGridViewTestStations");
                for (int i = 0; i < folders.Length; i++)
                {
                    stations.CurrentCell = stations.Rows[i].Cells[0];
                    stations.Rows[i].Cells[0].Value = Path.GetFileName(folders[i]);
                    stations.Rows[i].Cells[1].Value = folders[i];
                }
                d.Click("btnSaveTestStations_Click");

                // the campaign's rows are selected, the tutorial's is not: its test set, resources and info stay here
                foreach (DataGridViewRow row in d.Find<DataGridView>("dataGridView1").Rows)
                {
                    row.Selected = CampaignKeys.Contains(AdminDriver.Key(row));
                }
                d.Click("btnDistributeSelected_Click");
                // Each folder receives every campaign test set plus Resources.30.xml and
                // TestCampaignInfo.xml, as the folder check below confirms: with N campaign keys
                // and two folders, that is (N + 2) × 2 files.
                Assert.StartsWith(string.Format(Resources.DistributeLabelMessage, (CampaignKeys.Length + 2) * folders.Length, 0), d.Info);

                AdminDriver.Finish("AB12CD", "K7M2P9");
                string finished = Delivered().Single().FileName;
                // The finished file is moved into the second station's delivery folder, as that
                // station would leave it, so collecting has exactly one file to bring back.
                string onStation = Path.Combine(folders[1], "Delivery", Campaign, Path.GetFileName(finished));
                Directory.CreateDirectory(Path.GetDirectoryName(onStation));
                File.Move(finished, onStation);

                d.Click("btnCollectTests_Click");
                Assert.StartsWith(string.Format(Resources.CollectLabelMessage, 1, 0, 0, 0), d.Info);
                Assert.Equal(new[] { "AB12CD" }, Keys(d.Find<DataGridView>("dataGridView2")));
            }, d => d.TakeOfferedBatch = true);

            foreach (string folder in folders)
            {
                Assert.Equal(new[] { "Resources.30.xml", "TestCampaignInfo.xml" }.Concat(CampaignKeys.Select(k => "TestSet_" + k + ".xml")),
                    Directory.GetFiles(Path.Combine(folder, "Repository", Campaign)).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
                Assert.False(Directory.Exists(Path.Combine(folder, "Repository", DataGenerator.TutorialId.ToString(CultureInfo.InvariantCulture))));
            }
            // Collected files land under a folder named by the station's id, here PC02.
            Assert.True(File.Exists(Path.Combine(AppContext.Current.DeliveryPath, "PC02", Campaign, "TestSet_AB12CD.xml")));

            // A new run of the station loads the stations saved earlier; the grid's new row is
            // skipped.
            AdminDriver.Run(d => Assert.Equal(new[] { "PC01", "PC02" },
                d.Find<DataGridView>("dataGridViewTestStations").Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(AdminDriver.Key)));
        }

        [Fact]
        public void SavingStationsDropsARepeatedNameAndKeepsAStationWithoutOne()
        {
            // Two stations share PC01 and one has no id, so the group's ids are not unique.
            var group = new TestStationsGroup(new List<TestStation> { new TestStation("PC01", "/a"), new TestStation("PC01", "/b"), new TestStation(null, "/c") });
            Assert.False(group.HaveUniqueIds);
            group.NormalizeTestStations();
            // Normalizing keeps the first PC01 (/a), drops the repeated one (/b) and keeps the
            // station without an id (/c).
            Assert.Equal(new[] { "/a", "/c" }, group.TestStations.Select(s => s.Path));
        }

        [Fact]
        public void DistributeThenCollectBringsEveryDeliveryFileBackUnderItsStation()
        {
            var stations = new List<TestStation> { new TestStation("PC01", Path.Combine(_temp, "PC01")), new TestStation("PC02", Path.Combine(_temp, "PC02")) };
            string testSet = Path.Combine(_temp, "TestSet_AB12CD.xml");
            File.WriteAllText(testSet, "<TestSet />");
            // Distribution puts the file into each station's Repository folder, under a subfolder
            // named by its campaign id.
            new ProxyClient(new Dictionary<FileInfo, long> { { new FileInfo(testSet), DataGenerator.CampaignId } }, stations, "Repository", "Delivery").DistributeFiles();
            foreach (TestStation station in stations)
            {
                string repositoryCopy = Path.Combine(station.Path, "Repository", Campaign, "TestSet_AB12CD.xml");
                Assert.True(File.Exists(repositoryCopy), repositoryCopy);
                // Each station gets two delivery copies, four files in all to collect.
                Directory.CreateDirectory(Path.Combine(station.Path, "Delivery", Campaign));
                File.Copy(repositoryCopy, Path.Combine(station.Path, "Delivery", Campaign, "TestSet_AB12CD.xml"));
                File.Copy(repositoryCopy, Path.Combine(station.Path, "Delivery", Campaign, "TestSet_AB12CD_1.xml"));
            }

            Directory.CreateDirectory(AppContext.Current.DeliveryPath);
            // a third file of the first station is locked while the files are collected
            string locked = Path.Combine(stations[0].Path, "Delivery", Campaign, "TestSet_AB12CD_2.xml");
            File.WriteAllText(locked, "<TestSet />");
            var collect = new ProxyClient(stations, "Repository", "Delivery");
            // FileShare.None holds the third file open, so collecting cannot read it while the
            // stream is open.
            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                collect.CollectFiles();
            }
            File.Delete(locked);
            var again = new ProxyClient(stations, "Repository", "Delivery");
            again.CollectFiles();

            // The first pass copies the four readable files and counts the locked one as a
            // problem. The locked file is deleted before the second pass, which finds all four
            // already collected and copies none.
            Assert.Equal(new[] { 4, 1, 0 }, new[] { collect.NumberOfCopiedFiles, collect.NumberOfProblemFiles, collect.NumberOfOtherErrors });
            Assert.Equal(new[] { 0, 4 }, new[] { again.NumberOfCopiedFiles, again.NumberOfExistingFiles });
            foreach (TestStation station in stations)
            {
                // Under each station's id, only the two copies of that station are in the delivery
                // folder.
                Assert.Equal(new[] { "TestSet_AB12CD.xml", "TestSet_AB12CD_1.xml" },
                    Directory.GetFiles(Path.Combine(AppContext.Current.DeliveryPath, station.Id, Campaign)).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void BatchThatFailsToDownloadLeavesTheRepositoryAsItWas()
        {
            Assert.True(AppContext.LoginUser(AdminDriver.Login, Encryption.HashString(DataGenerator.AdminPassword)));
            // A successful first download gives the snapshot of repository files that the failed
            // download must leave untouched.
            Assert.Equal(DownloadAndProcessBatchResultEnum.Success, Download());
            string[] before = Directory.GetFiles(AppContext.Current.RepositoryPath, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            Assert.Equal(AllKeys.Length + 4, before.Length);

            // Replacing the user with a wrong password hash makes the server refuse the second
            // download.
            AppContext.Current.CurrentUser = new Person { Login = AdminDriver.Login, Password = Encryption.HashString("wrong") };
            Assert.Equal(DownloadAndProcessBatchResultEnum.ConnectionErrorWithStackTrace, Download());
            Assert.Equal(before, Directory.GetFiles(AppContext.Current.RepositoryPath, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
        }

        private static DownloadAndProcessBatchResultEnum Download()
        {
            BatchResult result = null;
            var done = new ManualResetEvent(false);
            var downloader = new BatchDownloader();
            // The completion event carries a BatchResult; waiting at most 60 seconds means an
            // assertion fails before result could be read as null.
            downloader.DownloadCompleted += (sender, e) => { result = (BatchResult)e.Result; done.Set(); };
            downloader.Download(DataGenerator.CampaignId, true, 60000, BatchType.Tests, BatchType.Tutorial);
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)));
            return result.Result;
        }

        [Fact]
        public void ComputerCheckReportIsShownOnTheForm()
        {
            // The report path is under the application's base directory, with its file name taken
            // from the configuration.
            string report = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppContext.Current.Configuration.PCAccessoriesReportFileName);
            AdminDriver.Run(d =>
            {
                // The old report is deleted inside the steps, so the check reads the report
                // written by this click.
                File.Delete(report);
                d.Click("btnCheckAdvanced_Click");
            });

            Assert.Contains("<td>ComputerName</td><td>" + Environment.MachineName + "</td>", File.ReadAllText(report));
        }

        [Fact]
        public void RefreshDeletesOldTestSetFilesAndExitSavesTheStations()
        {
            // A stray file in the campaign's repository folder, which the refresh is expected to
            // remove.
            string old = Path.Combine(AppContext.Current.RepositoryPath, Campaign, "Old_ABCDE_1A_2B_3C_4.xml");
            AdminDriver driver = AdminDriver.Run(d =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(old));
                File.WriteAllText(old, "<TestSet />");
                // Calling the KeyDown handler with F5 refreshes as the key would; the box
                // reporting the old files is answered Yes by the driver.
                d.Call("AppSettingsForm_KeyDown", d.Form, new KeyEventArgs(System.Windows.Forms.Keys.F5));
                Assert.False(File.Exists(old));

                // Exit closes the form itself; the driver closes it only if it is not already
                // disposed.
                d.Click("btnExitApplication_Click");
                Assert.True(d.Form.IsDisposed || !d.Form.Visible);
            });

            Assert.Contains(Resources.MSG_OK + ": " + Resources.MSG_N_CountOfOldTestsOK, driver.Boxes);
            // Clean deleted the stations file at the start of the test, so its existence here
            // shows that exiting saved the stations.
            Assert.True(File.Exists(AppContext.Current.TestStationsPath));
        }
    }
}
