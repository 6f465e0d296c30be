/*
 * Starts TestServer.exe as a child process once for the whole TestServerTests class and calls it
 * through WebTestService. The tests cover login, batch listing, downloading a batch into the local
 * repository, upload, finding a batch by a pupil's keys, and logging test times. The fixture gives
 * each run a fresh temporary data folder, which the server fills with DataGenerator's sample data
 * because no users file is there yet. Some tests check the server's result by reading its files
 * straight from that folder.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Services.Protocols;
using Xunit;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Business.Utility;
using Zenritro.ZENLELIX.TestServer;
using Zenritro.ZENLELIX.Win.Code;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;

namespace Zenritro.ZENLELIX.Tests.Server
{
    // Runs the test server stand-in (TestServer.exe) with a fresh data folder on the port of the DataServiceUrl setting,
    // which the web service calls without a test set URL go to.
    public sealed class TestServerFixture : IDisposable
    {
        private readonly Process _process;

        public string DataFolder { get; private set; }
        public string Url { get; private set; }

        public TestServerFixture()
        {
            // The folder name holds a new GUID, so no two runs share data and the server never
            // starts on an existing users file.
            DataFolder = Path.Combine(Path.GetTempPath(), "zenlelix-server-" + Guid.NewGuid().ToString("N"));
            Url = AppContext.Current.Configuration.DataServiceUrl;
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestServer.exe");
            // The folder is quoted because the temporary path may contain spaces. Example: port
            // 8080 and folder /tmp/x give 8080 "/tmp/x".
            string arguments = string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\"", new Uri(Url).Port, DataFolder);
            // On Mono the exe is not started directly: the mono command runs it, with the quoted
            // exe path as its first argument.
            bool onMono = Type.GetType("Mono.Runtime") != null;
            _process = Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, onMono ? "\"" + exe + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The server prints a line containing "listening" only after its HttpListener has
            // started, so the first such line means requests will be accepted. The handler is
            // attached before BeginOutputReadLine so that line cannot be missed; this also needs
            // the output redirected.
            var listening = new ManualResetEvent(false);
            _process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null && e.Data.Contains("listening"))
                {
                    listening.Set();
                }
            };
            _process.BeginOutputReadLine();
            // A fixture whose constructor throws is never disposed, so the process and folder are
            // cleaned up here before the exception.
            if (!listening.WaitOne(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                throw new InvalidOperationException("The test server did not start.");
            }
        }

        public ITestService Client()
        {
            return new WebTestService(30000, Url);
        }

        public void Dispose()
        {
            // Waiting for the process to exit before the folder is deleted means no running server
            // is still using that folder.
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }
    }

    /// <summary>
    /// Shares the Repository collection with TestSetManagerTests because a test here deletes and
    /// fills the same repository folder.
    /// </summary>
    [Collection("Repository")]
    public class TestServerTests : IClassFixture<TestServerFixture>
    {
        /// <summary>
        /// The school logs in with its numeric id, written in invariant culture.
        /// </summary>
        private static readonly string SchoolLogin = DataGenerator.Redizo.ToString(CultureInfo.InvariantCulture);
        private readonly TestServerFixture _server;

        public TestServerTests(TestServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void LoginIsRefusedWithAWrongPasswordAndAcceptedWithTheRightOne()
        {
            ITestService client = _server.Client();

            // The server gets only Encryption.HashString values; a wrong password must give false,
            // not a fault.
            Assert.False(client.LoginUser(SchoolLogin, Encryption.HashString("wrong")));
            Assert.True(client.LoginUser(SchoolLogin, Encryption.HashString(DataGenerator.AdminPassword)));
        }

        [Fact]
        public void BatchIsListedAndDownloadedIntoTheRepository()
        {
            ITestService client = _server.Client();
            string passwordHash = Encryption.HashString(DataGenerator.AdminPassword);
            // An empty repository lets the single-result lookup by a pupil's key below find only
            // this batch's set.
            if (Directory.Exists(AppContext.Current.RepositoryPath))
            {
                Directory.Delete(AppContext.Current.RepositoryPath, true);
            }

            // The sample school must have exactly one batch listed; null is passed as the first
            // argument.
            GetBatchListForSchoolClient_Result listed = Assert.Single(client.GetBatchListForSchool(null, DataGenerator.Redizo));
            Assert.Equal(DataGenerator.CampaignId, listed.TestCampaignContainerId);

            BatchStream stream = client.DownloadBatch2(listed.TestCampaignContainerId, SchoolLogin, passwordHash);
            Batch.BatchXmlHeader header = Batch.GetBatchHeader(stream.FilePath);
            Assert.Equal(listed.BatchId, header.Id);
            // a batch whose test sets stand on lines of their own, into a campaign folder with an empty resource file
            File.WriteAllText(stream.FilePath, File.ReadAllText(stream.FilePath).Replace("</TestSet><TestSet", "</TestSet>\n<TestSet"));
            string campaignFolder = Path.Combine(AppContext.Current.RepositoryPath, DataGenerator.CampaignId.ToString(CultureInfo.InvariantCulture));
            Directory.CreateDirectory(campaignFolder);
            File.WriteAllText(Path.Combine(campaignFolder, Consts.Resource30FileName), "");
            var manager = TestSetManagerFactory.Factory().CreateTestSetManager();
            var result = new BatchResult(BatchType.Tests);
            // the pupils' test sets and the trial test
            Assert.Equal(DataGenerator.Pupils.Length + 1, BatchDownloader.ProcessBatch(null, manager,
                TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository), result, header, stream.FilePath));

            // Each pupil entry is used as test key, student key and last name, in that order.
            string[] pupil = DataGenerator.Pupils[0];
            TestSet testSet = manager.LoadTestSetFromRepository(Assert.Single(manager.FindTestSetsInRepository(pupil[0])), pupil[1]);
            Assert.Equal(pupil[2], testSet.Student.LastName);
            Assert.Equal(_server.Url, testSet.MainTest.ServiceUrl1);
            // The resource file was written empty before processing, so the image map's image can
            // come from it only if the batch processing filled it.
            using (var resources = new FileStream(Path.Combine(campaignFolder, Consts.Resource30FileName), FileMode.Open, FileAccess.Read))
            {
                testSet.AssignResources(ResourceList.FromFileLazy(resources, testSet.ResourcesPassword, testSet.GetResourceIdList()), "missing {0}");
            }
            Assert.NotNull(testSet.MainTest.Testlet.TestTasks.Single(t => t.Type == TestTaskType.ImageMap).Task.ResourcePost.Image);
        }

        [Fact]
        public void BatchIsRefusedToAWrongPassword()
        {
            // The server answers a failed operation with a SOAP fault, which the SOAP client
            // raises as SoapException.
            Assert.Throws<SoapException>(() => _server.Client().DownloadBatch2(DataGenerator.CampaignId, SchoolLogin, Encryption.HashString("wrong")));
        }

        [Fact]
        public void UploadedTestSetIsFoundInTheServerFolder()
        {
            ITestService client = _server.Client();
            string[] pupil = DataGenerator.Pupils[1];
            string xml = string.Format(CultureInfo.InvariantCulture, "<TestSet TestKey=\"{0}\" Name=\"Done\"><![CDATA[answers]]></TestSet>", pupil[0]);
            // An accepted upload is expected in the uploads folder under the test key plus ".xml".
            string stored = Path.Combine(_server.DataFolder, TestServiceStandIn.UploadsFolder, pupil[0] + ".xml");

            // A wrong student key must give a fault and leave no file.
            Assert.Throws<SoapException>(() => client.UploadTestSet(pupil[0], "WRONG1", xml));
            Assert.False(File.Exists(stored));

            client.UploadTestSet(pupil[0], pupil[1], xml);
            Assert.Equal(xml, File.ReadAllText(stored));
        }

        [Fact]
        public void PupilsBatchIsFoundByKeysAndTestTimesAreKept()
        {
            ITestService client = _server.Client();
            string[] pupil = DataGenerator.Pupils[2];

            // Unlike an upload with a wrong key, a failed lookup must give null rather than a
            // fault.
            Assert.Null(client.GetBatchInfo(pupil[0], "WRONG1"));
            BatchInfo info = client.GetBatchInfo(pupil[0], pupil[1]);
            Assert.Equal(DataGenerator.CampaignId, info.TestCampaignContainerId);
            Assert.Equal(DataGenerator.Redizo, info.Redizo);

            Guid testId = Guid.NewGuid();
            client.OpenTest2(pupil[0], pupil[1], testId);
            client.EndTest2(pupil[0], pupil[1], testId);
            // Each line must start with the operation name, test key, student key and test id,
            // separated by spaces; the rest of the line is not checked.
            string[] times = File.ReadAllLines(Path.Combine(_server.DataFolder, TestServiceStandIn.TimesFile));
            Assert.Contains(times, l => l.StartsWith("OpenTest " + pupil[0] + " " + pupil[1] + " " + testId, StringComparison.Ordinal));
            Assert.Contains(times, l => l.StartsWith("EndTest " + pupil[0] + " " + pupil[1] + " " + testId, StringComparison.Ordinal));
        }
    }
}
