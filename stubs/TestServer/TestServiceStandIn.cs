// Stand-in for the test server: the ITestService operations done on a data folder.
//   users.txt      "<login> <password hash>" per line: the accounts it accepts (a school logs in with its Redizo)
//   students.txt   "<test key> <student key>" per line: the test sets it gives out
//   campaigns.txt  "<test campaign container id> <start date> <end date>" per line
//   batches/*.xml  the batches it serves, as Batch.LoadBatch reads them (the tutorial is the batch of type Tutorial)
//   times.txt      written: each open/start/end of a test it is told, and each batch download time reset
//   uploads/       written: each uploaded test set, as "<test key>.xml"
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Ionic.Zip;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.TestServer
{
    public class TestServiceStandIn : ITestService
    {
        public const string UsersFile = "users.txt";
        public const string StudentsFile = "students.txt";
        public const string CampaignsFile = "campaigns.txt";
        public const string BatchesFolder = "batches";
        public const string TimesFile = "times.txt";
        public const string UploadsFolder = "uploads";

        private readonly string _dataFolder;
        private readonly object _lock = new object();

        public TestServiceStandIn(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public bool LoginUser(string userName, string passwordHash)
        {
            return ReadLines(UsersFile).Any(l => l[0] == userName && l.Length > 1 && l[1] == passwordHash);
        }

        public string DownloadBatch(long? testCampaignContainerId, string userName, string passwordHash)
        {
            string file = FindSchoolBatch(testCampaignContainerId, userName, passwordHash);
            return file == null ? null : Zip(Path.GetFileName(file), File.ReadAllText(file));
        }

        public BatchStream DownloadBatch2(long? testCampaignContainerId, string userName, string passwordHash)
        {
            string file = FindSchoolBatch(testCampaignContainerId, userName, passwordHash);
            return file == null ? null : new BatchStream(file);
        }

        public BatchStream DownloadTutorial()
        {
            string file = BatchFiles().FirstOrDefault(f => Batch.GetBatchHeader(f).TestCampaignContainerType == TestCampaignContainerType.Tutorial);
            return file == null ? null : new BatchStream(file);
        }

        public GetBatchListForSchoolClient_Result[] GetBatchListForSchool(long? schoolId, long? redizo)
        {
            var result = new List<GetBatchListForSchoolClient_Result>();
            foreach (string file in BatchFiles())
            {
                Batch.BatchXmlHeader header = Batch.GetBatchHeader(file);
                if (header.TestCampaignContainerType == TestCampaignContainerType.Tutorial || (redizo.HasValue && header.Redizo != redizo.Value))
                {
                    continue;
                }
                BatchInfo info = ToBatchInfo(header);
                result.Add(new GetBatchListForSchoolClient_Result
                {
                    TestCampaignContainerId = info.TestCampaignContainerId,
                    TestCampaignContainerName = info.TestCampaignContainerName,
                    TestCampaignContainerStartDate = info.TestCampaignContainerStartDate,
                    TestCampaignContainerEndDate = info.TestCampaignContainerEndDate,
                    BatchId = info.BatchId
                });
            }
            return result.ToArray();
        }

        public BatchInfo GetBatchInfo(string testkey, string studentkey)
        {
            if (!IsStudent(testkey, studentkey))
            {
                return null;
            }
            string file = FindTestSetBatch(testkey);
            return file == null ? null : ToBatchInfo(Batch.GetBatchHeader(file));
        }

        public void ResetBatchDownloadTime(Guid batchId)
        {
            if (!BatchFiles().Any(f => Batch.GetBatchHeader(f).Id == batchId))
            {
                throw new ArgumentException("Unknown batch " + batchId);
            }
            AppendTime("ResetBatchDownloadTime", batchId.ToString());
        }

        public string DownloadTestSet(string userName, string passwordHash, string testKey)
        {
            if (!LoginUser(userName, passwordHash))
            {
                throw new UnauthorizedAccessException("Access denied.");
            }
            string file = FindTestSetBatch(testKey);
            if (file == null || !IsSchoolBatch(Batch.GetBatchHeader(file), userName))
            {
                return null;
            }
            using (XmlReader reader = XmlReader.Create(file))
            {
                return ReadToTestSet(reader, testKey) ? Zip(testKey + ".xml", reader.ReadOuterXml()) : null;
            }
        }

        public void OpenTest(string testKey, string studentKey, long testId)
        {
            KeepTime("OpenTest", testKey, studentKey, testId.ToString(CultureInfo.InvariantCulture));
        }

        public void StartTest(string testKey, string studentKey, long testId)
        {
            KeepTime("StartTest", testKey, studentKey, testId.ToString(CultureInfo.InvariantCulture));
        }

        public void EndTest(string testKey, string studentKey, long testId)
        {
            KeepTime("EndTest", testKey, studentKey, testId.ToString(CultureInfo.InvariantCulture));
        }

        public void OpenTest2(string testKey, string studentKey, Guid testId)
        {
            KeepTime("OpenTest", testKey, studentKey, testId.ToString());
        }

        public void StartTest2(string testKey, string studentKey, Guid testId)
        {
            KeepTime("StartTest", testKey, studentKey, testId.ToString());
        }

        public void EndTest2(string testKey, string studentKey, Guid testId)
        {
            KeepTime("EndTest", testKey, studentKey, testId.ToString());
        }

        public void UploadTestSet(string testKey, string studentKey, string testSet)
        {
            if (!IsStudent(testKey, studentKey))
            {
                throw new UnauthorizedAccessException("Unknown test key or student key.");
            }
            StoreUpload(testKey, testSet);
        }

        public void UploadTestSetByAdmin(string login, string password, string testKey, string testSet)
        {
            string file = FindTestSetBatch(testKey);
            if (!LoginUser(login, password) || file == null || !IsSchoolBatch(Batch.GetBatchHeader(file), login))
            {
                throw new UnauthorizedAccessException("Access denied.");
            }
            StoreUpload(testKey, testSet);
        }

        public DateTime GetServerTime()
        {
            return DateTime.Now;
        }

        public DateTime GetServerUtcTime()
        {
            return DateTime.UtcNow;
        }

        private void StoreUpload(string testKey, string testSet)
        {
            if (TestSet.TestSetXmlHeader.LoadFromXml(testSet).TestKey != testKey)
            {
                throw new ArgumentException("The test set does not belong to test key " + testKey);
            }
            string folder = Path.Combine(_dataFolder, UploadsFolder);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, testKey + ".xml"), testSet);
        }

        private void KeepTime(string what, string testKey, string studentKey, string testId)
        {
            if (!IsStudent(testKey, studentKey))
            {
                throw new UnauthorizedAccessException("Unknown test key or student key.");
            }
            AppendTime(what, testKey + " " + studentKey + " " + testId);
        }

        private void AppendTime(string what, string text)
        {
            lock (_lock)
            {
                File.AppendAllText(Path.Combine(_dataFolder, TimesFile),
                    string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:o}{3}", what, text, DateTime.UtcNow, Environment.NewLine));
            }
        }

        private bool IsStudent(string testKey, string studentKey)
        {
            return ReadLines(StudentsFile).Any(l => l[0] == testKey && l.Length > 1 && l[1] == studentKey);
        }

        // The batch of the given container that belongs to the school logged in, or null.
        private string FindSchoolBatch(long? testCampaignContainerId, string userName, string passwordHash)
        {
            if (!LoginUser(userName, passwordHash))
            {
                throw new UnauthorizedAccessException("Access denied.");
            }
            return BatchFiles().FirstOrDefault(f =>
            {
                Batch.BatchXmlHeader header = Batch.GetBatchHeader(f);
                return IsSchoolBatch(header, userName) && (!testCampaignContainerId.HasValue || header.TestCampaignContainerId == testCampaignContainerId.Value);
            });
        }

        // Whether the batch belongs to the school of the login (its Redizo).
        private static bool IsSchoolBatch(Batch.BatchXmlHeader header, string login)
        {
            return header.Redizo.ToString(CultureInfo.InvariantCulture) == login;
        }

        // The batch that holds the test set of the given test key, or null.
        private string FindTestSetBatch(string testKey)
        {
            foreach (string file in BatchFiles())
            {
                using (XmlReader reader = XmlReader.Create(file))
                {
                    if (ReadToTestSet(reader, testKey))
                    {
                        return file;
                    }
                }
            }
            return null;
        }

        // Moves the reader to the test set of the given test key; false when the batch has none.
        private static bool ReadToTestSet(XmlReader reader, string testKey)
        {
            while (reader.ReadToFollowing(TestSet.ClassName))
            {
                if (reader.GetAttribute("TestKey") == testKey)
                {
                    return true;
                }
            }
            return false;
        }

        private BatchInfo ToBatchInfo(Batch.BatchXmlHeader header)
        {
            var info = new BatchInfo
            {
                Redizo = header.Redizo,
                TestCampaignContainerId = header.TestCampaignContainerId,
                TestCampaignContainerName = header.TestCampaignContainerName,
                TestCampaignContainerStartDate = DateTime.MinValue,
                TestCampaignContainerEndDate = DateTime.MaxValue,
                BatchId = header.Id
            };
            foreach (string[] line in ReadLines(CampaignsFile))
            {
                if (line.Length > 2 && line[0] == header.TestCampaignContainerId.ToString(CultureInfo.InvariantCulture))
                {
                    info.TestCampaignContainerStartDate = DateTime.Parse(line[1], CultureInfo.InvariantCulture);
                    info.TestCampaignContainerEndDate = DateTime.Parse(line[2], CultureInfo.InvariantCulture);
                }
            }
            return info;
        }

        private IEnumerable<string> BatchFiles()
        {
            string folder = Path.Combine(_dataFolder, BatchesFolder);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
        }

        private IEnumerable<string[]> ReadLines(string fileName)
        {
            string path = Path.Combine(_dataFolder, fileName);
            if (!File.Exists(path))
            {
                return Enumerable.Empty<string[]>();
            }
            return File.ReadAllLines(path)
                .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(l => l.Length > 0)
                .ToList();
        }

        private static string Zip(string entryName, string content)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipFile())
                {
                    zip.AddEntry(entryName, content);
                    zip.Save(stream);
                }
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
