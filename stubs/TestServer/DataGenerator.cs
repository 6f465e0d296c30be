// Part of the test server stand-in: writes its data folder, one small school built with the library's own model
// classes and ReflectionSerializer: an administrator, a campaign batch with three pupils' test sets and a tutorial.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using iSET.Client.BussinesLogic;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.TestServer
{
    /// <summary>
    /// Everything is built from the fixed keys below and the given service URL. Each run makes new
    /// Guids and new resource passwords, so two runs write different batch files, and each run
    /// overwrites the files of the one before.
    /// </summary>
    public static class DataGenerator
    {
        /// <summary>
        /// Written with the invariant culture, this number is the login on both user lines and the
        /// Redizo of each batch.
        /// </summary>
        public const int Redizo = 600100200;
        /// <summary>
        /// Only the hash of this password reaches the users file.
        /// </summary>
        public const string AdminPassword = "admin";
        // The program's start-up clean-up removes campaign folders numbered up to 32660 but the tutorial's 13.
        public const long CampaignId = 40001;
        /// <summary>
        /// The tutorial batch is saved as 13.xml.
        /// </summary>
        public const long TutorialId = 13;
        /// <summary>
        /// The two tutorial keys get their own line in the students file, and the tutorial's only
        /// test set carries them.
        /// </summary>
        public const string TutorialTestKey = "TUT001";
        public const string TutorialStudentKey = "TUTORIAL";
        // The trial test of the pupil's start screen: its test key and student key.
        public const string TrialKey = "99999999";

        // test key, student key, last name, first name
        public static readonly string[][] Pupils =
        {
            new[] { "AB12CD", "K7M2P9", "Novak", "Jan" },
            new[] { "EF34GH", "R4T8W2", "Svobodova", "Eva" },
            new[] { "JK56LM", "X3Y6Z9", "Dvorak", "Petr" }
        };

        /// <summary>
        /// These resource ids are shared by the resources that NewBatch adds and the references
        /// that NewTasks makes. The client matches them by id, so both places must keep the same
        /// numbers.
        /// </summary>
        private const long PictureId = 501;
        private const long ScriptId = 502;

        /// <summary>
        /// Writes in this order: the users file, the students file, the campaigns file, then one
        /// XML file per batch. All paths come from the TestServiceStandIn constants.
        /// </summary>
        public static void Write(string dataFolder, string serviceUrl)
        {
            string login = Redizo.ToString(CultureInfo.InvariantCulture);
            // This creates the data folder too if it is missing, and does nothing if both folders
            // exist.
            Directory.CreateDirectory(Path.Combine(dataFolder, TestServiceStandIn.BatchesFolder));
            // The administrator signs in with his password; a pupil's station signs in for its school as FormWelcome does.
            File.WriteAllLines(Path.Combine(dataFolder, TestServiceStandIn.UsersFile), new[]
            {
                login + " " + Encryption.HashString(AdminPassword),
                login + " " + Encryption.HashString(StringHelper.ReverseString(login), Encryption.HashAlgorithmType.MD5)
            });
            // Each line is "test key student key": three pupils, the tutorial and the trial, five
            // lines in all.
            var students = new StringBuilder();
            foreach (string[] pupil in Pupils)
            {
                students.AppendLine(pupil[0] + " " + pupil[1]);
            }
            students.AppendLine(TutorialTestKey + " " + TutorialStudentKey);
            students.AppendLine(TrialKey + " " + TrialKey);
            File.WriteAllText(Path.Combine(dataFolder, TestServiceStandIn.StudentsFile), students.ToString());
            // The window runs from 30 days before to 60 days after the day of writing, so both
            // campaigns are open when the data is used right away.
            DateTime start = DateTime.Today.AddDays(-30), end = DateTime.Today.AddDays(60);
            // The yyyy-MM-dd format with the invariant culture keeps the dates free of the
            // machine's locale. Each line reads "id start end".
            File.WriteAllLines(Path.Combine(dataFolder, TestServiceStandIn.CampaignsFile), new[]
            {
                string.Format(CultureInfo.InvariantCulture, "{0} {1:yyyy-MM-dd} {2:yyyy-MM-dd}", CampaignId, start, end),
                string.Format(CultureInfo.InvariantCulture, "{0} {1:yyyy-MM-dd} {2:yyyy-MM-dd}", TutorialId, start, end)
            });

            Batch campaign = NewBatch(CampaignId, "Spring tests 2026", TestCampaignContainerType.Skolni);
            foreach (string[] pupil in Pupils)
            {
                // The last pupil's set has no script task: script tasks need Internet Explorer 10, which Mono lacks.
                campaign.TestSets.Add(NewTestSet(campaign, pupil[0], pupil[1], new Person { LastName = pupil[2], FirstName = pupil[3] },
                    "Mathematics and reading", TestType.Certification, serviceUrl, start, end, NewTasks(pupil != Pupils[Pupils.Length - 1])));
            }
            // Take(2) keeps the first two tasks, the choice and the text answer, so the trial test
            // is the shortest set.
            campaign.TestSets.Add(NewTestSet(campaign, TrialKey, TrialKey, new Person { LastName = "Trial", FirstName = "Pupil" },
                "Trial test", TestType.Test, serviceUrl, start, end, NewTasks(false).Take(2)));
            // Save runs only after every test set is added, since it serializes the whole batch.
            Save(campaign, dataFolder);

            // The tutorial gets the script task. Its TestType.Tutorial makes CanSaveAndSend false
            // in NewTestSet.
            Batch tutorial = NewBatch(TutorialId, "Tutorial", TestCampaignContainerType.Tutorial);
            tutorial.TestSets.Add(NewTestSet(tutorial, TutorialTestKey, TutorialStudentKey, new Person { LastName = "Tutorial", FirstName = "Pupil" },
                "Tutorial", TestType.Tutorial, serviceUrl, start, end, NewTasks(true)));
            Save(tutorial, dataFolder);
        }

        /// <summary>
        /// Every batch gets both resources, whatever its type. Its resource password is a new Guid
        /// as 32 hex digits, and Save encrypts the resources with it.
        /// </summary>
        private static Batch NewBatch(long id, string name, TestCampaignContainerType type)
        {
            var batch = new Batch
            {
                Guid = Guid.NewGuid(),
                Redizo = Redizo.ToString(CultureInfo.InvariantCulture),
                TestCampaignContainerId = id,
                TestCampaignContainerName = name,
                TestCampaignContainerType = type,
                Generated = DateTime.Now,
                ResourcesPassword = Guid.NewGuid().ToString("N")
            };
            // The campaign's resources: the picture of the image map task and the page of the script task.
            batch.Resources.Add(new Resource { ResourceId = PictureId, Batch = batch, Type = ResourceType.PictureMap, Format = MediaResourceFormat.Png,
                TestCampaignContainerId = id, Name = "map.png", OriginalFileName = "map.png", ImageBytes = MapPicture(),
                Metadata = "Left, 0, 0, 150, 100/Right, 150, 0, 150, 100" });
            // The page's script reads the first answer's value into an input on start and writes
            // it back on save.
            batch.Resources.Add(new Resource { ResourceId = ScriptId, Batch = batch, Type = ResourceType.Javascript, Format = MediaResourceFormat.HTML,
                TestCampaignContainerId = id, Name = "task.html", OriginalFileName = "task.html", Metadata = string.Empty,
                ImageBytes = Encoding.UTF8.GetBytes("<script>var jsObject = { start: function (el, task) { el.html('<input id=\\'answer\\' />');"
                    + " $('#answer').val(task.answers[0].value || ''); }, save: function (task) { task.answers[0].value = $('#answer').val(); } };</script>") });
            return batch;
        }

        /// <summary>
        /// A pupil's test set: one test of the given type with the given tasks.
        /// </summary>
        public static TestSet NewTestSet(Batch batch, string testKey, string studentKey, Person student, string name, TestType testType,
            string serviceUrl, DateTime start, DateTime end, IEnumerable<TestTask> tasks)
        {
            // The campaign id, name and dates are copied from the batch, and the school year is
            // the year of the start date.
            var testSet = new TestSet(false)
            {
                Guid = Guid.NewGuid(),
                TestCampaignContainerId = batch.TestCampaignContainerId,
                TestCampaignContainerName = batch.TestCampaignContainerName,
                TestKey = testKey,
                StudentKey = studentKey,
                Student = student,
                Class = "5.A",
                School = "Primary school Example Street",
                SchoolYear = start.Year,
                Grade = 5,
                CategoryName = "Mathematics",
                CategoryGroupType = CategoryGroupType.Povinny,
                TestName = name,
                Campaign = new TestCampaign { Id = batch.TestCampaignContainerId, Name = batch.TestCampaignContainerName, DateStarted = start, DateEnded = end }
            };
            testSet.Batch = batch;
            // The testlet and the test both last 30 minutes.
            var testlet = new Testlet { Guid = Guid.NewGuid(), Duration = TimeSpan.FromMinutes(30) };
            // Only a tutorial test cannot be saved and sent. Both service URLs are the same
            // address.
            var test = new Test
            {
                Guid = Guid.NewGuid(),
                Name = name,
                TestType = testType,
                CanSaveAndSend = testType != TestType.Tutorial,
                Duration = TimeSpan.FromMinutes(30),
                ServiceUrl1 = serviceUrl,
                ServiceUrl2 = serviceUrl,
                Testlet = testlet
            };
            // The tasks are enumerated once, here. This also runs a lazy Take from the caller.
            foreach (TestTask task in tasks)
            {
                testlet.TestTasks.Add(task);
            }
            // Each test set holds exactly one test.
            testSet.Tests.Add(test);
            return testSet;
        }

        /// <summary>
        /// One task of each kind the test screen shows: choice, text answer, image map, open answer, composite and,
        /// if asked, script; they name the campaign's resources by id.
        /// </summary>
        public static List<TestTask> NewTasks(bool withScriptTask)
        {
            var tasks = new List<TestTask>();
            // The counter is passed by ref, so ids never repeat within one call. It restarts at 1
            // on every call, so different test sets reuse the same ids.
            long id = 1;
            // The answers are evaluated as arguments first and get ids 1, 2 and 3; then NewTask
            // gives the question 4 and the task 5. The next task starts at 6.
            tasks.Add(NewTask(ref id, TestTaskType.Basic, "How much is 2 + 3?", null,
                Answer(ref id, TestAnswerType.RadioBox, "4", false), Answer(ref id, TestAnswerType.RadioBox, "5", true), Answer(ref id, TestAnswerType.RadioBox, "6", false)));
            tasks.Add(NewTask(ref id, TestTaskType.Basic, "Write the capital of France.", null,
                Answer(ref id, TestAnswerType.TextBox, "Paris", true)));
            tasks.Add(NewTask(ref id, TestTaskType.ImageMap, "Click the left half of the picture.", Reference(PictureId),
                Answer(ref id, TestAnswerType.Region, "Left", true), Answer(ref id, TestAnswerType.Region, "Right", false)));
            tasks.Add(NewTask(ref id, TestTaskType.Open, "Describe your way to school in a few sentences.", null,
                Answer(ref id, TestAnswerType.MultilineTextBox, string.Empty, false)));
            tasks.Add(NewTask(ref id, TestTaskType.CompleteText, @"The sun rises in the \# .", null,
                Answer(ref id, TestAnswerType.ComboBox, "east", true), Answer(ref id, TestAnswerType.ComboBox, "west", false), Answer(ref id, TestAnswerType.ComboBox, "north", false)));
            // The script task comes last, so the trial's Take(2) never reaches it.
            if (withScriptTask)
            {
                tasks.Add(NewTask(ref id, TestTaskType.Basic, "Type the number seven into the box.", Reference(ScriptId),
                    Answer(ref id, TestAnswerType.TextBox, "7", true)));
            }
            return tasks;
        }

        /// <summary>
        /// Each task holds one question with the task's own text, worth one positive point. The
        /// question takes its id before the task does.
        /// </summary>
        public static TestTask NewTask(ref long id, TestTaskType type, string text, Resource resourcePost, params TestAnswer[] answers)
        {
            var testQuestion = new TestQuestion { Guid = Guid.NewGuid(), PointsPositive = 1, Question = new Question { Id = id++, QuestionText = text } };
            testQuestion.TestAnswers.AddRange(answers);
            var testTask = new TestTask { Guid = Guid.NewGuid(), Type = type, Task = new Task { Id = id++, TaskText = text, ResourcePost = resourcePost } };
            testTask.TestQuestions.Add(testQuestion);
            return testTask;
        }

        public static TestAnswer Answer(ref long id, TestAnswerType type, string text, bool isCorrect)
        {
            return new TestAnswer { Guid = Guid.NewGuid(), TestAnswerType = type, Answer = new Answer { Id = id++, AnswerText = text, IsCorrect = isCorrect } };
        }

        // A task names its resource by id only; the client joins it with the campaign's resource list.
        private static Resource Reference(long resourceId)
        {
            return new Resource { ResourceId = resourceId };
        }

        // Writes the batch with ReflectionSerializer, its resources in the form the client's ResourceList.FromFileLazy
        // reads from the <Resources> section: <Resource Id=... > holding <Encrypted> content under the resource password.
        private static void Save(Batch batch, string dataFolder)
        {
            // The resources are taken out before serializing, so the serializer writes none. They
            // are then added by hand in encrypted form. Afterwards the batch itself holds no
            // resources.
            var resources = new List<Resource>(batch.Resources);
            batch.Resources.Clear();
            var document = new XmlDocument();
            document.LoadXml(new ReflectionSerializer<Batch>(ReflectionSerializationFormat.Batch, true).Serialize(batch));
            // The serialized batch must contain a Resources element; otherwise list is null and
            // the first AppendChild throws.
            XmlElement list = document.DocumentElement["Resources"];
            foreach (Resource resource in resources)
            {
                XmlElement element = document.CreateElement("Resource");
                element.SetAttribute("Id", resource.ResourceId.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("TestCampaignContainerId", resource.TestCampaignContainerId.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("Type", resource.Type.ToString());
                element.SetAttribute("Format", resource.Format.ToString());
                element.SetAttribute("Metadata", resource.Metadata);
                // The Content element only gathers the fields; just its inner XML is encrypted, so
                // Content itself never appears in the file.
                XmlElement content = document.CreateElement("Content");
                // A missing text is written as empty.
                content.AppendChild(document.CreateElement("Text")).InnerText = resource.Text ?? string.Empty;
                content.AppendChild(document.CreateElement("I")).InnerText = resource.Name;
                content.AppendChild(document.CreateElement("OriginalFileName")).InnerText = resource.OriginalFileName;
                // The bytes go in as Base64 inside a CDATA section. For the script resource these
                // are the page's UTF-8 bytes.
                content.AppendChild(document.CreateElement("ImageBytes")).AppendChild(document.CreateCDataSection(Convert.ToBase64String(resource.ImageBytes)));
                // Each batch uses its own password, so the content of one batch cannot be read
                // with another batch's password.
                element.AppendChild(document.CreateElement("Encrypted")).InnerText = StringCrypt.Encrypt(content.InnerXml, batch.ResourcesPassword);
                list.AppendChild(element);
            }
            // One line: the client reads the test sets one after another with no whitespace between them.
            File.WriteAllText(Path.Combine(dataFolder, TestServiceStandIn.BatchesFolder,
                batch.TestCampaignContainerId.ToString(CultureInfo.InvariantCulture) + ".xml"), document.OuterXml);
        }

        // A 300x100 picture: a blue left half and a yellow right half, the two regions of the image map task.
        private static byte[] MapPicture()
        {
            // The size, 300 by 100, matches the two regions in the picture resource's metadata.
            using (var bitmap = new Bitmap(300, 100))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.FillRectangle(Brushes.SteelBlue, 0, 0, 150, 100);
                graphics.FillRectangle(Brushes.Gold, 150, 0, 150, 100);
                // PNG matches the Format given to the picture resource.
                bitmap.Save(stream, ImageFormat.Png);
                // The bytes are read before the stream is disposed.
                return stream.ToArray();
            }
        }
    }
}
