/*
 * Models a student's test set: the student and campaign data, its Tests, delivery status and
 * encoded machine information. It also has helpers to find test set files, read their headers and
 * bind resources. Property attributes choose which serialization formats (Batch, TestSet, Test)
 * write each value, and the class attribute names EncryptedTestSet and EncryptionPassword, the
 * latter derived from TestKey and StudentKey. AssignResources walks each test's testlet tree and
 * swaps task and answer resource references for entries of a loaded ResourceList, with
 * placeholders for missing ids. TestSetXmlHeader reads only the root element's attributes, so a
 * file can be classified without building the model.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using Zenritro.ZENLELIX.Business.Utility;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [SerializeClassToNode(EncryptedValuePropertyName = "EncryptedTestSet", EncryptionPasswordPropertyName = "EncryptionPassword")]
    [SerializeEncrypted(ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
    public class TestSet : PersistentNamedObject, IUniqueIdentifiedObject
    {
        /// <summary>
        /// Holds the resources password only while no Batch is attached; see ResourcesPassword and
        /// the Batch setter.
        /// </summary>
        private string _resourcesPassword = string.Empty;

        [Obsolete("Refactor into TestSetManager")]
        public static IList<string> GetListOfTestSetFiles(string path, SearchOption searchOption, int testKeyLength)
        {
            // The tripled braces emit one literal pair around the length. For testKeyLength 5 the
            // key part becomes .{5}, so a file name needs a key of exactly that many characters,
            // then three hexadecimal fields and one decimal field, each after an underscore. The
            // extension part is matched case-insensitively.
            string pattern = string.Format(@".+_.{{{0}}}_[\dA-F]+_[\dA-F]+_[\dA-F]+_\d+.[xXmM][mM][lL]$", testKeyLength);

            return FileSystemHelper.GetFiles(path, pattern, RegexOptions.IgnoreCase, searchOption, false);
        }

        /// <summary>
        /// Collects resource ids in two passes. FillResourceIdList first adds positive task and
        /// answer resource ids from each test's whole testlet tree without repeats. Then each
        /// test's GetResourceIdsInList result is appended as it is, so ids named by a test or its
        /// gadgets can repeat ids already in the list.
        /// </summary>
        public IList<long> GetResourceIdList()
        {
            List<long> resourceList = new List<long>();
            foreach (Test test in this.Tests)
            {
                Testlet testlet = test.Testlet;
                // The list goes through a local of interface type because a ref argument must
                // match the parameter type exactly. Additions still land in resourceList itself.
                IList<long> resourceIds = resourceList;
                this.FillResourceIdList(ref resourceIds, testlet);
            }
            this.Tests.ForEach(x => resourceList.AddRange(x.GetResourceIdsInList()));
            return resourceList;
        }

        [Obsolete("Refactor into TestSetManager")]
        public static string GetTestSetKeyByFileName(string fileName)
        {
            // The greedy .+ backtracks until the last four underscore fields fit, so the group
            // takes the five characters just before them: "name_ABCDE_1F_2A_3B_7.xml" yields
            // "ABCDE". Unlike GetListOfTestSetFiles, the key length here is fixed at five.
            Regex regex = new Regex(@".+_(.{5})_[\dA-F]+_[\dA-F]+_[\dA-F]+_\d+.[xXmM][mM][lL]$", RegexOptions.IgnoreCase);
            Match match = regex.Match(fileName);
            // A name that does not match yields an empty string.
            if (match != null && match.Groups != null && match.Groups.Count != 0)
            {
                return match.Groups[1].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Visits sub-testlets before the testlet's own tasks, so ids from deeper levels come first
        /// in the list. For each task it adds the pre and post resource ids and each answer's
        /// resource id, but only when the id is positive and not already listed. Contains makes
        /// each of those checks a linear scan. TestTasks, each Task and each Answer must be
        /// non-null.
        /// </summary>
        private void FillResourceIdList(ref IList<long> resourceList, Testlet testlet)
        {
            if (testlet.Testlets != null && testlet.Testlets.Count > 0)
            {
                foreach (Testlet subtestlet in testlet.Testlets)
                {
                    this.FillResourceIdList(ref resourceList, subtestlet);
                }
            }

            foreach (TestTask testTask in testlet.TestTasks)
            {
                //Äîáàâëÿåì òîëüêî ðåñóðñû ñ positive Id.
                if (testTask.Task.ResourcePre != null && testTask.Task.ResourcePre.Id > 0 && !resourceList.Contains(testTask.Task.ResourcePre.Id))
                {
                    resourceList.Add(testTask.Task.ResourcePre.Id);
                }

                if (testTask.Task.ResourcePost != null && testTask.Task.ResourcePost.Id > 0 && !resourceList.Contains(testTask.Task.ResourcePost.Id))
                {
                    resourceList.Add(testTask.Task.ResourcePost.Id);
                }

                foreach (TestQuestion tq in testTask.TestQuestions)
                {
                    foreach (TestAnswer ta in tq.TestAnswers)
                    {
                        if (ta.Answer.Resource != null && ta.Answer.Resource.Id > 0 && !resourceList.Contains(ta.Answer.Resource.Id))
                        {
                            resourceList.Add(ta.Answer.Resource.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares <paramref name="input"/> style student login information.  This normalization method is used to get
        ///  the encryption password used on encrypted <see cref="TestSet"/> (and <see cref="Test"/>)models.  Therefore,
        ///  it is very important that when you wish to validate information obtained via login UIs, that you use this
        ///  method to normalize your login data prior to a comparison with the <see cref="EncryptionPassword"/>
        /// </summary>
        /// <param name="input">The source style information that is to be normalized</param>
        /// <returns>The normalized style information</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="input"/> is <see langword="null"/></exception>
        public static string NormalizeLoginInformation(string input)
        {
            // Only leading and trailing white space is removed; case and inner spacing are kept.
            // So " Ab c " and "Ab c" normalize alike, while "ab c" stays different.
            if (input == null) throw new ArgumentNullException("input");
            string normalizedInput = input.Trim();
            return normalizedInput;
        }

        /// <summary>
        /// Ïðèíèìàåò ñïèñîê ðåñóðñîâ ðåäàêòîðà <paramref name="resourceList"/> è ñîîòâåòñòâóþùèì îáðàçîì èíèöèàëèçèðóåò è Ñâÿæûâàåò
        /// ñâîéñòâî Resource.BinData âñåõ ðåñóðñîâ àêòèâèðîâàííûõ â ñïèñêå çàäàíèé äàííîãî TestSet
        /// </summary>
        /// <param name="resourceList">Ñïèñîê ðåñóðñîâ â ðåäàêòîðå</param>
        /// <param name="resourceDoesNotExistsMessage">Ñîîáùåíèå ïîäñòàâëÿåìîå â ñëó÷àå îòñóòñòâèÿ ðåñóðñà</param>
        public void AssignResources(ResourceList resourceList, string resourceDoesNotExistsMessage)
        {
            Testlet mainTestlet;

            // For each test, the test-level and gadget resources are bound first, then its testlet
            // tree is walked. resourceDoesNotExistsMessage is used as a format string whose {0}
            // receives the missing id.
            foreach (Test test in Tests)
            {
                mainTestlet = test.Testlet;

                test.LoadResourceGadgets(resourceList);

                AssignResourcesProcessTestlet(resourceList, mainTestlet, resourceDoesNotExistsMessage);
            }
        }
        /// <summary>
        /// Handles this testlet's tasks, then recurses into each sub-testlet, so the whole tree is
        /// covered depth-first. A null Testlets list ends the descent, but TestTasks must be
        /// non-null.
        /// </summary>
        private void AssignResourcesProcessTestlet(ResourceList resourceList, Testlet testlet, string resourceDoesNotExistsMessage)
        {
            foreach (TestTask testTask in testlet.TestTasks)
            {
                AssignResourcesForTask(resourceList, testTask, resourceDoesNotExistsMessage);
            }

            if (testlet.Testlets != null)
            {
                foreach (Testlet subtestlet in testlet.Testlets)
                {
                    AssignResourcesProcessTestlet(resourceList, subtestlet, resourceDoesNotExistsMessage);
                }
            }
        }

        /// <summary>
        /// Âûáèðàåò Resource.BinData äëÿ ðåñóðñîâ àêòèâèðîâàííûõ â çàäàíèè âõîäÿùåì â ñïèñîê çàïóñêà òåñòîâ
        /// </summary>
        /// <param name="resourceList">Ñïèñîê âñåõ ðåñóðñîâ</param>
        /// <param name="testTask">Çàäàíèå äàííîãî òåñòà èëè îïðîñíèêà</param>
        /// <param name="resourceDoesNotExistsMessage">Ñîîáùåíèå ïîäñòàâëÿåìîå â ñëó÷àå îòñóòñòâèÿ ðåñóðñà</param>
        private static void AssignResourcesForTask(ResourceList resourceList, TestTask testTask, string resourceDoesNotExistsMessage)
        {
            // Each reference is replaced by what AssignResourcesResourceChecked returns. That is
            // the list's entry, a Clone() of it for audio and video, a placeholder for a missing
            // id, or the original when it is null or has a non-positive id.
            testTask.Task.ResourcePre = AssignResourcesResourceChecked(resourceList, testTask.Task.ResourcePre, resourceDoesNotExistsMessage);
            testTask.Task.ResourcePost = AssignResourcesResourceChecked(resourceList, testTask.Task.ResourcePost, resourceDoesNotExistsMessage);

            // This check reads ResourcePost after replacement, so Type and Metadata come from the
            // list's entry or the placeholder, not from the task's original object.
            if (testTask.Task.ResourcePost != null
                && testTask.Task.ResourcePost.Type == ResourceType.Javascript
                && !string.IsNullOrEmpty(testTask.Task.ResourcePost.Metadata))
            {
                // The parsed metadata lists further ids. Each one is resolved with the same rules,
                // and the result replaces JsResources in the order the ids are enumerated.
                JavascriptResourceInfo metadata = JavascriptTaskMetadataParser.Parse(testTask.Task.ResourcePost.Metadata);

                testTask.Task.ResourcePost.JsResources = AssignResourcesJsResourceChecked(resourceList, metadata.ResourceIds, resourceDoesNotExistsMessage);
            }

            foreach (TestQuestion testQuestion in testTask.TestQuestions)
            {
                foreach (TestAnswer answer in testQuestion.TestAnswers)
                {
                    answer.Answer.Resource = AssignResourcesResourceChecked(resourceList, answer.Answer.Resource, resourceDoesNotExistsMessage);
                }
            }
        }

        /// <summary>
        /// Leaves null resources and non-positive ids untouched. A positive id missing from
        /// resourceList becomes a new Resource whose Text is the formatted message: "Resource {0}
        /// missing" with id 42 gives "Resource 42 missing". Audio and video entries come back
        /// through Clone(); any other type comes back as the list's own instance, shared by every
        /// task naming that id.
        /// </summary>
        private static Resource AssignResourcesResourceChecked(ResourceList resourceList, Resource resource, string resourceDoesNotExistsMessage)
        {
            if (resource == null || resource.Id <= 0)
            {
                return resource;
            }

            if (!resourceList.ContainsId(resource.Id))
            {
                return new Resource { Text = string.Format(resourceDoesNotExistsMessage, resource.Id) };
            }
            
            Resource resourceTarget = resourceList[resource.Id];
            if (resourceTarget.Type == ResourceType.Audio || resourceTarget.Type == ResourceType.Video)
            {
                return resourceTarget.Clone();
            }

            return resourceTarget;
        }

        /// <summary>
        /// Same lookup as AssignResourcesResourceChecked but over bare ids, with no null or sign
        /// check. Each input id yields exactly one output entry in input order, so repeated ids
        /// give repeated entries, and a missing id gives a placeholder.
        /// </summary>
        private static List<Resource> AssignResourcesJsResourceChecked(
            ResourceList resourceList,
            IEnumerable<long> resourcesIds,
            string resourceDoesNotExistsMessage)
        {
            List<Resource> resources = new List<Resource>();

            foreach (long resourceId in resourcesIds)
            {
                if (!resourceList.ContainsId(resourceId))
                {
                    resources.Add(
                        new Resource
                        {
                            Text = string.Format(resourceDoesNotExistsMessage, resourceId)
                        });
                    continue;
                }

                Resource target = resourceList[resourceId];

                if (target.Type == ResourceType.Audio || target.Type == ResourceType.Video)
                {
                    resources.Add(target.Clone());
                }
                else
                {
                    resources.Add(target);
                }
            }

            return resources;
        }

        /// <summary>
        /// Text of TestName before its first colon. Null or empty is returned as it is, and so is a
        /// name with no colon or one that starts with a colon: "Math:Spring" gives "Math", while
        /// ":x" gives ":x".
        /// </summary>
        public string StrippedTestName
        {
            get
            {
                if (string.IsNullOrEmpty(TestName))
                {
                    return TestName;
                }

                int pos = TestName.IndexOf(':');
                if (pos <= 0)
                {
                    return TestName;
                }

                return TestName.Substring(0, pos);
            }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        public Guid Guid { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public long TestCampaignContainerId { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public string TestCampaignContainerName { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public string TestKey { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public Person Student { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public bool IsAnonymous { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public string AnonymLastName { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public string AnonymFirstName { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public string Class { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string School { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        public int SchoolYear { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public int? Grade { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string CategoryName { get; set; }

        /// <summary>
        /// Reads and writes go to the attached Batch when there is one, otherwise to the local
        /// field. A value set before a Batch exists therefore waits locally until the Batch setter
        /// hands it over.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        public string ResourcesPassword
        {
            get
            {
                return Batch == null ? _resourcesPassword : Batch.ResourcesPassword;
            }
            set
            {
                if (Batch == null)
                {
                    _resourcesPassword = value;
                }
                else
                {
                    Batch.ResourcesPassword = value;
                }
            }
        }

        private Batch _batch;
        public Batch Batch
        {
            get { return _batch; }
            // The password is copied onto the incoming batch only on the first assignment, and
            // only when a non-empty local password is pending; value must then be non-null.
            // Replacing an existing batch copies nothing, and the local field is never cleared. So
            // setting Batch back to null makes ResourcesPassword return the old local value again.
            set
            {
                if (_batch == null && !string.IsNullOrEmpty(_resourcesPassword))
                {
                    value.ResourcesPassword = _resourcesPassword;
                }
                _batch = value;
            }
        }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public TestCampaign Campaign { get; set; }

        #region Test Set Information
        /// <summary>
        /// Holds the TestManager.WriteToBinZip form of an AdditionalInfo, set by
        /// InitializeAdditionalInfo or SetUserAgent. It is written as an "Info" node in the Test
        /// format only and read back by GetAdditionalInfo.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Test, Name = "Info", SimpleStringOnly = true)]
        public string AdditionalInfoStr { get { return _additionalInfo; } set { if (!string.Equals(_additionalInfo, value)) { _additionalInfo = value; } } }
        private string _additionalInfo;
        #endregion Test Set Information

        /// <summary>
        /// Tests are child nodes in every format, each linked back through "TestSet". WindowedTest
        /// and MainTest pick from this list by TestType.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, BackReferencePropertyName = "TestSet")]
        public List<Test> Tests { get; private set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        [SerializeToNode(ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        public string PcName { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public DateTime DateStarted { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        [SerializeToNode(ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        public DateTime DateEnded { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        [SerializeToNode(ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        public TestSetDeliveryState DeliveryState { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        [SerializeToNode(ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        public string DeliveryErrorState { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public string Version { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public int LanguageId { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public CategoryGroupType? CategoryGroupType { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, Name = "Name")]
        public string TestName 
        { 
            get { return NameText; }
            set { NameText = value; }
        }

        [SerializeToNode(ReflectionSerializationFormat.Test, Optional = true)]
        public MobileDeviceInfo MobileDeviceInfo { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        public ApplicationType ApplicationType { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Test)]
        public List<TestInterruption> TestInterruptions { get; set; }

        /// <summary>
        /// StudentKey, StudentAddress and LocalPath carry no serialization attribute. StudentKey
        /// still feeds EncryptionPassword together with TestKey.
        /// </summary>
        public string StudentKey { get; set; }

        public Address StudentAddress { get; set; }

        public string LocalPath { get; set; }

        public static readonly Version ExpectedModelVersion = new Version("4.4.5.0");
        public static readonly string ClassName = "TestSet";

        /// <summary>
        /// Attribute names that TestSetXmlHeader reads from the root element, whose name must equal
        /// ClassName. Mandatoriness_ATTR reads the "CategoryGroupType" attribute into the header's
        /// Mandatoriness.
        /// </summary>
        private static readonly string Version_ATTR = "Version";
        private static readonly string Guid_ATTR = "Guid";
        private static readonly string TestCampaignContainerId_ATTR = "TestCampaignContainerId";
        private static readonly string TestKey_ATTR = "TestKey";
        private static readonly string Student_ATTR = "Student";
        private static readonly string Class_ATTR = "Class";
        private static readonly string School_ATTR = "School";
        private static readonly string SchoolYear_ATTR = "SchoolYear";
        private static readonly string LanguageId_ATTR = "LanguageId";
        private static readonly string Name_ATTR = "Name";
        private static readonly string TestCampaignContainerName_ATTR = "TestCampaignContainerName";
        private static readonly string CategoryName_ATTR = "CategoryName";
        private static readonly string Mandatoriness_ATTR = "CategoryGroupType";
        private static readonly string Grade_ATTR = "Grade";
        private static readonly string PcName_ATTR = "PcName";
        private static readonly string DateStarted_ATTR = "DateStarted";
        private static readonly string DateEnded_ATTR = "DateEnded";
        private static readonly string DeliveryState_ATTR = "DeliveryState";
        private static readonly string DeliveryErrorState_ATTR = "DeliveryErrorState";

        /// <summary>
        /// Attribute of the test set element that holds the test set's name.
        /// </summary>
        public const string ATTRIBUTE_TEST_NAME = "Name";

        /// <summary>
        /// Always runs InitializeAdditionalInfo, which collects machine information and sets
        /// PcName. Use the bool overload to skip that step.
        /// </summary>
        public TestSet()
        {
            Tests = new List<Test>();
            TestInterruptions = new List<TestInterruption>();
            Version = ExpectedModelVersion.ToString();
            InitializeAdditionalInfo();
        }

        /// <summary>
        /// Same setup with the machine-information step optional. When it is skipped,
        /// AdditionalInfoStr and PcName stay null until they are set.
        /// </summary>
        public TestSet(bool initializeAdditionalInfo)
        {
            Tests = new List<Test>();
            TestInterruptions = new List<TestInterruption>();
            Version = ExpectedModelVersion.ToString();
            if (initializeAdditionalInfo)
            {
                InitializeAdditionalInfo();
            }
        }
        
        /// <summary>
        /// Fills an AdditionalInfo through Initialize, stores its WriteToBinZip form as the Info
        /// value and copies ComputerName into PcName. Both values then describe the machine that
        /// ran this call.
        /// </summary>
        public void InitializeAdditionalInfo()
        {
            AdditionalInfo info = new AdditionalInfo();
            info.Initialize();
            _additionalInfo = TestManager.WriteToBinZip(info);
            PcName = info.ComputerName;
        }

        /// <summary>
        /// Replaces the Info value with an AdditionalInfo that holds only the given user agent as
        /// ComputerName. PcName is not changed and no other machine data is collected.
        /// </summary>
        public void SetUserAgent(string userAgent)
        {
            AdditionalInfo info = new AdditionalInfo
            {
                ComputerName = userAgent
            };
            _additionalInfo = TestManager.WriteToBinZip(info);
        }

        /// <summary>
        /// Prefers the stored Info value. Without it, a MobileDeviceInfo that has a DeviceId is
        /// converted instead; when neither exists, null is returned.
        /// </summary>
        public AdditionalInfo GetAdditionalInfo()
        {
            if (!string.IsNullOrEmpty(AdditionalInfoStr))
            {
                AdditionalInfo info = TestManager.ReadFromBinZip<AdditionalInfo>(AdditionalInfoStr);

                return info;
            }
            if (this.MobileDeviceInfo != null && this.MobileDeviceInfo.DeviceId != null)
            {
                AdditionalInfo info = ConvertToAdditionalInfo(this.MobileDeviceInfo);

                return info;
            }

            return null;
        }

        /// <summary>
        /// Packs device data into ComputerName and RAM size into TotalPhysicalMemory. Example:
        /// device id D, OS type T, OS version V and model M give "Id = D; OS = T; V; M".
        /// </summary>
        private AdditionalInfo ConvertToAdditionalInfo(MobileDeviceInfo deviceInfo)
        {
            var platformInfo = new[] { 
                deviceInfo.OperatingSystemType.ToString(),
                deviceInfo.OperatingSystemVersion,
                deviceInfo.Model
            };

            var info = new AdditionalInfo
            {
                ComputerName = string.Format(
                    "Id = {0}; OS = {1}",
                    deviceInfo.DeviceId,
                    string.Join("; ", platformInfo)),
                TotalPhysicalMemory = deviceInfo.RamSize
            };
            return info;
        }

        #region Nested Types
        /// <summary>
        /// Light view of a test set file built from the root element's attributes alone.
        /// LoadFromFile and LoadFromXml open the source and share ReadTestSetXmlHeader.
        /// </summary>
        public class TestSetXmlHeader
        {
            /// <summary>
            /// A header whose fields all keep their constructor defaults.
            /// </summary>
            public static readonly TestSetXmlHeader Empty = new TestSetXmlHeader();

            /// <summary>
            /// Element and attribute names of a test campaign's info file.
            /// </summary>
            public const string TAG_TestCampaignContainerInfo = "TestCampaignContainerInfo";
            public const string ATTR_TestCampaignContainerId = "Id";
            public const string ATTR_TestCampaignContainerName = "Name";
            public const string ATTR_TestCampaignContainerType = "Type";
            public const string ATTR_DateGenerated = "DateGenerated";
            public const string ATTR_DateImported = "DateImported";
            public const string ATTR_DateModified = "DateModified";
            public static readonly Version VersionZero = new Version();

            /// <summary>
            /// Starts each field at a sentinel (VersionZero, Guid.Empty, the Consts.Wrong values,
            /// null, default dates, Unknown) so AllPropertiesSet can tell read attributes from
            /// missing ones.
            /// </summary>
            public TestSetXmlHeader()
            {
                Version = TestSetXmlHeader.VersionZero;
                Guid = Guid.Empty;
                TestCampaignContainerId = Consts.WrongLong;
                TestKey = null;
                Student = null;
                Class = null;
                School = null;
                SchoolYear = Consts.WrongInt;
                LanguageId = Consts.WrongLong;
                Name = null;
                TestCampaignContainerName = null;
                PcName = null;
                DateStarted = new DateTime();
                DateEnded = new DateTime();
                DeliveryState = TestSetDeliveryState.Unknown;
                DeliveryErrorState = null;
            }

            /// <summary>
            /// True only when the nine identifying fields, from Version through Name, differ from
            /// their sentinels. LanguageId, TestCampaignContainerName, PcName, the dates and the
            /// delivery fields are not required. An attribute present with an empty string still
            /// counts as set for the string fields.
            /// </summary>
            public bool AllPropertiesSet
            {
                get
                {
                    return ((Version != TestSetXmlHeader.VersionZero)
                        && (Guid != Guid.Empty)
                        && (TestCampaignContainerId != Consts.WrongLong)
                        && (TestKey != null)
                        && (Student != null)
                        && (Class != null)
                        && (School != null)
                        && (SchoolYear != Consts.WrongInt)
                        && (Name != null));
                }
            }

            public Version Version { get; set; }
            public Guid Guid { get; set; }
            public long TestCampaignContainerId { get; set; }
            public string TestCampaignContainerName { get; set; }
            public string TestKey { get; set; }
            public string Student { get; set; }
            public string Class { get; set; }
            public string School { get; set; }
            public int SchoolYear { get; set; }
            public long LanguageId { get; set; }
            public string Name { get; set; }
            public string CategoryName { get; set; }
            public int? Grade { get; set; }
            public CategoryGroupType? Mandatoriness { get; set; }
            public string PcName { get; set; }
            public DateTime DateStarted { get; set; }
            public DateTime DateEnded { get; set; }
            public TestSetDeliveryState DeliveryState { get; set; }
            public string DeliveryErrorState { get; set; }

            /// <summary>
            /// Same colon rule as TestSet.StrippedTestName, applied to Name.
            /// </summary>
            public string StrippedName
            {
                get
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        return Name;
                    }

                    int pos = Name.IndexOf(':');
                    if (pos <= 0)
                    {
                        return Name;
                    }

                    return Name.Substring(0, pos);
                }
            }

            /// <summary>
            /// The argument checks run before the try block, so those two exceptions are not
            /// logged. Inside the try, a header that cannot be read throws InvalidDataException.
            /// That, or any parse or I/O error, is logged with the file name and rethrown
            /// unchanged.
            /// </summary>
            public static TestSetXmlHeader LoadFromFile(string fileName)
            {
                const string argumentName = "fileName";

                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException(argumentName);
                }

                if (!File.Exists(fileName))
                {
                    throw new ArgumentException(string.Format("File does not exists: {0}", fileName), argumentName);
                }

                TestSetXmlHeader result = null;
                try
                {
                    // The file is opened read-only, and the using blocks close it on every exit,
                    // including the early return.
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        using (XmlReader reader = XmlReader.Create(fileStream))
                        {
                            result = ReadTestSetXmlHeader(reader);
                            if (result != null)
                            {
                                return result;
                            }
                        }
                    }

                    throw new InvalidDataException(string.Format("File contains invalid data: {0}", fileName));
                }
                catch (Exception exception)
                {
                    LogManager.ErrorFormat(exception, "Error reading from file '{0}'", fileName);
                    throw;
                }
            }

            /// <summary>
            /// String counterpart of LoadFromFile with the same rules. Empty input throws
            /// ArgumentNullException outside the try, while unreadable content throws
            /// InvalidDataException, which is logged and rethrown.
            /// </summary>
            public static TestSetXmlHeader LoadFromXml(string xml)
            {
                if (string.IsNullOrEmpty(xml))
                {
                    throw new ArgumentNullException("xml");
                }

                TestSetXmlHeader result = null;
                try
                {
                    using (StringReader stringReader = new StringReader(xml))
                    {
                        using (XmlTextReader reader = new XmlTextReader(stringReader))
                        {
                            result = ReadTestSetXmlHeader(reader);
                            if (result != null)
                            {
                                return result;
                            }
                        }
                    }

                    throw new InvalidDataException("Invalid data");
                }
                catch (Exception exception)
                {
                    LogManager.ErrorFormat(exception, "Error reading from string");
                    throw;
                }
            }

            static TestSetXmlHeader ReadTestSetXmlHeader(XmlReader reader)
            {
                // The thread's cultures are saved and switched to invariant while parsing, so
                // dates and numbers are read the same on every machine. The finally block restores
                // them even when a parse throws.
                System.Globalization.CultureInfo currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.CultureInfo currentUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

                System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
                try
                {
                    // Only the first node is examined: it must be an element named ClassName with
                    // attributes. An XML declaration or any other node ahead of the root makes
                    // this return null.
                    if (reader.Read() && reader.NodeType == XmlNodeType.Element && reader.Name == ClassName && reader.HasAttributes)
                    {
                        TestSetXmlHeader header = new TestSetXmlHeader();
                        string tmpString;

                        // Each attribute is optional, and a missing one keeps its sentinel. A
                        // present value that fails to parse for Version, Guid, the numbers, the
                        // dates or DeliveryState throws and ends the read.
                        tmpString = reader.GetAttribute(Version_ATTR);
                        if (tmpString != null)
                        {
                            header.Version = new Version(tmpString);
                        }

                        tmpString = reader.GetAttribute(Guid_ATTR);
                        if (tmpString != null)
                        {
                            header.Guid = new Guid(tmpString);
                        }

                        tmpString = reader.GetAttribute(LanguageId_ATTR);
                        if (tmpString != null)
                        {
                            header.LanguageId = Int64.Parse(tmpString);
                        }

                        tmpString = reader.GetAttribute(Class_ATTR);
                        if (tmpString != null)
                        {
                            header.Class = tmpString;
                        }

                        tmpString = reader.GetAttribute(Name_ATTR);
                        if (tmpString != null)
                        {
                            header.Name = tmpString;
                        }

                        tmpString = reader.GetAttribute(School_ATTR);
                        if (tmpString != null)
                        {
                            header.School = tmpString;
                        }

                        tmpString = reader.GetAttribute(SchoolYear_ATTR);
                        if (tmpString != null)
                        {
                            header.SchoolYear = Int32.Parse(tmpString);
                        }

                        tmpString = reader.GetAttribute(Student_ATTR);
                        if (tmpString != null)
                        {
                            header.Student = tmpString;
                        }

                        tmpString = reader.GetAttribute(TestCampaignContainerId_ATTR);
                        if (tmpString != null)
                        {
                            header.TestCampaignContainerId = Int64.Parse(tmpString);
                        }

                        tmpString = reader.GetAttribute(TestCampaignContainerName_ATTR);
                        if (tmpString != null)
                        {
                            header.TestCampaignContainerName = tmpString;
                        }

                        tmpString = reader.GetAttribute(TestKey_ATTR);
                        if (tmpString != null)
                        {
                            header.TestKey = tmpString;
                        }

                        tmpString = reader.GetAttribute(PcName_ATTR);
                        if (tmpString != null)
                        {
                            header.PcName = tmpString;
                        }

                        tmpString = reader.GetAttribute(DateStarted_ATTR);
                        if (tmpString != null)
                        {
                            header.DateStarted = DateTime.Parse(tmpString);
                        }

                        tmpString = reader.GetAttribute(DateEnded_ATTR);
                        if (tmpString != null)
                        {
                            header.DateEnded = DateTime.Parse(tmpString);
                        }

                        tmpString = reader.GetAttribute(DeliveryState_ATTR);
                        if (tmpString != null)
                        {
                            // Enum.Parse accepts member names and numeric strings; an unknown name
                            // throws ArgumentException.
                            header.DeliveryState = (TestSetDeliveryState)Enum.Parse(typeof(TestSetDeliveryState), tmpString);
                        }

                        tmpString = reader.GetAttribute(DeliveryErrorState_ATTR);
                        if (tmpString != null)
                        {
                            header.DeliveryErrorState = tmpString;
                        }

                        tmpString = reader.GetAttribute(Mandatoriness_ATTR);
                        if (tmpString != null)
                        {
                            // However we write "Optional" as a value in non-encrypted sts body, we should be interpreted as "null".
                            if (Enum.IsDefined(typeof(CategoryGroupType), tmpString))
                            {
                                header.Mandatoriness = (CategoryGroupType)Enum.Parse(typeof(CategoryGroupType), tmpString);
                            }
                        }

                        tmpString = reader.GetAttribute(Grade_ATTR);
                        int tmpInt;
                        // Grade alone uses TryParse, so a non-numeric value is ignored instead of
                        // throwing, and Grade stays null.
                        if (tmpString != null && Int32.TryParse(tmpString, out tmpInt))
                        {
                            header.Grade = tmpInt;
                        }

                        tmpString = reader.GetAttribute(CategoryName_ATTR);
                        if (tmpString != null)
                        {
                            header.CategoryName = tmpString;
                        }

                        return header;
                    }

                    return null;
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                }
            }
        }

        /// <summary>
        /// Machine information extended with the entry assembly's version. Initialize fills the
        /// base data first, then ClientVersion.
        /// </summary>
        [Serializable]
        public class AdditionalInfo : ComputerInfo
        {
            [XmlElement]
            public Version ClientVersion { get; set; }

            public override void Initialize()
            {
                base.Initialize();
                ClientVersion = AssemblyHelper.GetEntryAssemblyVersion();
            }
        }

        /// <summary>
        /// Font name, size and colors, each marked for XML attribute serialization.
        /// </summary>
        [Serializable]
        public class SvpInfo
        {
            [XmlAttribute]
            public string FontName { get; set; }
            [XmlAttribute]
            public decimal FontSize { get; set; }
            [XmlAttribute]
            public Color FontColor { get; set; }
            [XmlAttribute]
            public Color BackgroundColor { get; set; }
        }
        #endregion Nested Types

        /// <summary>
        /// Picks a test by type priority: the first Certification test, else the first
        /// SurveyBefore, else the first SurveyAfter, else null. Example: tests [SurveyAfter,
        /// SurveyBefore] give the SurveyBefore one, since type priority outranks list order.
        /// </summary>
        public Test WindowedTest
        {
            get
            {
                foreach (Test item in this.Tests)
                    if (item.TestType == TestType.Certification)
                        return item;

                foreach (Test item in this.Tests)
                    if (item.TestType == TestType.SurveyBefore)
                        return item;

                foreach (Test item in this.Tests)
                    if (item.TestType == TestType.SurveyAfter)
                        return item;

                return null;
            }
        }

        /// <summary>
        /// Same priority scan in the order Certification, Tutorial, Test, School, Home. Survey
        /// types are not in this list, so a set holding only surveys gives null.
        /// </summary>
        public Test MainTest
        {
            get
            {
                foreach (Test item in this.Tests)
                    if (item.TestType == TestType.Certification)
                        return item;

                foreach (Test item in this.Tests)
                    if (item.TestType == TestType.Tutorial)
                        return item;

                foreach (Test item in this.Tests)
                    if (item.TestType == TestType.Test)
                        return item;

                foreach (Test item in this.Tests)
                    if (item.TestType == TestType.School)
                        return item;

                foreach (Test item in this.Tests)
                    if (item.TestType == TestType.Home)
                        return item;

                return null;
            }
        }

        /// <summary>
        /// SchoolYear 10 gives "10-11"; the second number is SchoolYear + 1.
        /// </summary>
        public string SchoolYearStr
        {
            get { return string.Format("{0}-{1}", SchoolYear, SchoolYear + 1); }
        }

        /// <summary>
        /// Recomputed from TestKey and StudentKey on every read. StudentKey carries no
        /// serialization attribute, so the key depends on it being set on the instance.
        /// </summary>
        public string EncryptionPassword { get { return TestManager.GetCryptKey(TestKey, StudentKey); } }

        /// <summary>
        /// Provides encrypted data buffer for <see cref="TestSet"/> to be serialized according to
        /// <see cref="SerializeClassToNodeAttribute.EncryptionPasswordPropertyName"/> value.
        /// </summary>
        public string EncryptedTestSet
        {
            get { return _encryptedTestSet; }
            // A non-empty value also sets the inherited IsAlreadyEncrypted flag; null or empty
            // clears it.
            set
            {
                _encryptedTestSet = value;
                IsAlreadyEncrypted = !String.IsNullOrEmpty(_encryptedTestSet);
            }
        }
        private string _encryptedTestSet = String.Empty;
    }
}
