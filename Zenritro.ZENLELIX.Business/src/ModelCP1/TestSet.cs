/*
 * Holds one test set (test key, student, class, school, school year and its list of tests) and
 * saves and loads it through attribute-driven reflection serialization, where each attribute's
 * format flags decide in which formats a property is written. When encrypted, the serializer is
 * pointed by property name at EncryptedTestSet for the ciphertext and EncryptionPassword for the
 * key, which TestManager.GetCryptKey derives from TestKey and StudentKey. Static helpers find
 * files named "{key}-set.xml" under the repository path, check that a file parses as XML, read
 * either a header without a crypt key or a full set with one, and choose free file names.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP1
{
    using System;
    using System.Collections.Generic;
    using Zenritro.ZENLELIX.Business.ModelCP1.Serialization;
    using Zenritro.ZENLELIX.Business.ModelCP1.Attributes;

    // TS-CP > Implements loading and serializig TestSet entities

    [SerializeEncrypted(Serialization.ReflectionSerializationFormat.TestSet | Serialization.ReflectionSerializationFormat.Test)]
    [SerializeClassToNode(EncryptedValuePropertyName = "EncryptedTestSet",
                          EncryptionPasswordPropertyName = "EncryptionPassword")]
    public class TestSet : PersistentNamedObject, IUniqueIdentifiedObject
    {
        #region Public Members

        // TS-CP > Basic properties (test key, student name, school, etc.)

        private string additionalInfoStr;
        /// <summary>
        /// Owning batch; while it is set, ResourcesPassword reads and writes the batch's password
        /// instead of the local field.
        /// </summary>
        private Batch batch;
        /// <summary>
        /// Holds the resources password only while no Batch is attached; starts empty.
        /// </summary>
        private string resourcesPassword = string.Empty;
        private Guid guid;
        private string testKey;
        private Person student;

        [SerializeToNode(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet | Serialization.ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        [SerializeToAttribute(Serialization.ReflectionSerializationFormat.TestSet | Serialization.ReflectionSerializationFormat.Batch)]
        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        [SerializeToAttribute(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet | Serialization.ReflectionSerializationFormat.Test)]
        public string TestKey
        {
            get { return testKey; }
            set { testKey = value; }
        }

        [SerializeToAttribute(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet | Serialization.ReflectionSerializationFormat.Test)]
        [SerializeToNode(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        public Person Student
        {
            get { return student; }
            set { student = value; }
        }

        private string @class;

        [SerializeToNode(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        [SerializeToAttribute(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet | Serialization.ReflectionSerializationFormat.Test)]
        public string Class
        {
            get { return @class; }
            set { @class = value; }
        }

        private string school;

        [SerializeToAttribute(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet)]
        [SerializeToNode(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        public string School
        {
            get { return school; }
            set { school = value; }
        }

        private int schoolYear;
        [SerializeToAttribute(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet | Serialization.ReflectionSerializationFormat.Test)]
        [SerializeToNode(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        public int SchoolYear
        {
            get { return schoolYear; }
            set { schoolYear = value; }
        }

        [SerializeToNode(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        public string ResourcesPassword
        {
            get
            {
                // Delegates to the batch so that every test set sharing a batch sees one password.
                if (Batch != null)
                    return Batch.ResourcesPassword;

                return resourcesPassword;
            }
            set
            {
                if (Batch != null)
                    Batch.ResourcesPassword = value;
                else
                    resourcesPassword = value;
            }
        }

        private TestCampaign campaign;

        /// <summary>
        /// No SimpleStringOnly flag here, unlike the neighbouring properties, so the campaign is
        /// written as a full node.
        /// </summary>
        [SerializeToNode(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet)]
        public TestCampaign Campaign
        {
            get { return campaign; }
            set { campaign = value; }
        }

        [SerializeToCData(ReflectionSerializationFormat.Test, Name = "Info")]
        public string AdditionalInfoStr
        {
            get { return additionalInfoStr; }
            set
            {
                // An unchanged value leaves the field as it is.
                if (!(string.Equals(additionalInfoStr, value)))
                {
                    additionalInfoStr = value;
                }
            }
        }

        private List<Test> tests;

        /// <summary>
        /// The attribute names "TestSet" as the back-reference property, and the Test format is
        /// included so each test's own file carries the list.
        /// </summary>
        [SerializeToNode(Serialization.ReflectionSerializationFormat.Batch | Serialization.ReflectionSerializationFormat.TestSet
                         | Serialization.ReflectionSerializationFormat.Test, BackReferencePropertyName = "TestSet")]
        public List<Test> Tests
        {
            get { return tests; }
            // Private setter: callers change the list's contents, never the list itself, so the
            // instance made in the constructor stays in use.
            private set { tests = value; }
        }

        private string studentKey;

        /// <summary>
        /// Has no serialization attribute; it is used with TestKey to derive EncryptionPassword.
        /// </summary>
        public string StudentKey
        {
            get { return studentKey; }
            set { studentKey = value; }
        }

        private Address studentAddress;

        public Address StudentAddress
        {
            get { return studentAddress; }
            set { studentAddress = value; }
        }

        private Version testSetVersion;

        public Version TestSetVersion
        {
            get { return testSetVersion; }
            set { testSetVersion = value; }
        }

        private string localPath;

        public string LocalPath
        {
            get { return localPath; }
            set { localPath = value; }
        }

        /// <summary>
        /// Gets or sets the basic resources object pointing to the resources object
        /// </summary>
        public Batch Batch
        {
            get { return batch; }
            // On the first assignment, a password stored while no batch existed is copied onto the
            // new batch, so it is not lost once ResourcesPassword starts delegating to Batch.
            set { if (batch == null && !string.IsNullOrEmpty(resourcesPassword)) value.ResourcesPassword = resourcesPassword; batch = value; }
        }

        private Guid resourceGuid;
        private string encryptedTestSet = string.Empty;

        public Guid ResourceGuid
        {
            get { return resourceGuid; }
            set { resourceGuid = value; }
        }

        #endregion

        public string EncryptionPassword
        {
            // Computed on every read from TestKey and StudentKey; the class attribute names this
            // property as the encryption password, so renaming it breaks encryption.
            get { return TestManager.GetCryptKey(this.TestKey, this.StudentKey); }
        }

        public TestSet()
        {
            // Tests is never null after construction; TestSetVersion starts as a default Version
            // (0.0).
            this.Tests = new List<Test>();
            this.TestSetVersion = new Version();
        }

        /// <summary>
        /// Priority order: Certification, then SurveyBefore, then SurveyAfter; within one type the
        /// first test in list order wins, and null means none of these types is present.
        /// </summary>
        public Test WindowedTest
        {
            get
            {
                foreach (Test test in Tests)
                    if (test.TestType == TestType.Certification) return test;
                foreach (Test test in Tests)
                    if (test.TestType == TestType.SurveyBefore) return test;
                foreach (Test test in Tests)
                    if (test.TestType == TestType.SurveyAfter) return test;
                return null;
            }
        }

        /// <summary>
        /// Priority order: Certification, then Test, then School, then Home; a set holding only
        /// survey tests yields null.
        /// </summary>
        public Test MainTest
        {
            get
            {
                foreach (Test test in Tests)
                    if (test.TestType == TestType.Certification) return test;
                foreach (Test test in Tests)
                    if (test.TestType == TestType.Test) return test;
                foreach (Test test in Tests)
                    if (test.TestType == TestType.School) return test;
                foreach (Test test in Tests)
                    if (test.TestType == TestType.Home) return test;
                return null;
            }
        }

        public string SchoolYearStr
        {
            get
            {
                // Always the year and the next one, so a SchoolYear of N gives "N/N+1".
                return string.Format("{0}/{1}", this.SchoolYear, this.SchoolYear + 1);
            }
        }

        public string EncryptedTestSet
        {
            get { return encryptedTestSet; }
            set
            {
                encryptedTestSet = value;
                // Any non-empty ciphertext marks the object as already encrypted; assigning null
                // or an empty string clears that flag.
                IsAlreadyEncrypted = !string.IsNullOrEmpty(encryptedTestSet);
            }
        }

        /// <summary>
        /// Serialized under the attribute name "Name" but stored in the inherited NameText.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, Name = "Name")]
        public string TestName
        {
            get
            {
                return NameText;
            }
            set
            {
                NameText = value;
            }
        }

        public void InitializeAdditionalInfo()
        {
            // Initialize fills the computer data from the base class and the client version before
            // the object is packed.
            AdditionalInfo ai = new AdditionalInfo();
            ai.Initialize();
            // Writes the field directly, bypassing the AdditionalInfoStr setter.
            this.additionalInfoStr = TestManager.WriteToBinZip(ai);
        }

        public AdditionalInfo GetAdditionalInfo()
        {
            // A set whose info was never initialized yields null rather than an empty object.
            if (string.IsNullOrEmpty(this.AdditionalInfoStr))
                return null;
            else
            {
                // Reverses InitializeAdditionalInfo, unpacking the string written by
                // WriteToBinZip.
                AdditionalInfo ai = TestManager.ReadFromBinZip<AdditionalInfo>(this.AdditionalInfoStr);
                return ai;
            }
        }

        // TS-CP > Gets a TestSet header from a test key
        public static TestSet GetTestSetHeader2Client(string testKey)
        {
            // Checks first, so a missing or unparseable file gives null rather than an exception.
            if (!TestSet.Exists2Client(testKey))
                return null;

            return GetTestSetHeader(testKey, AppContext.Current.RepositoryPath);
        }

        // TS-CP > Determines if the input test key leads to a valid, cached TestSet file
        public static bool Exists2Client(string testKeyInput)
        {
            // The key is upper-cased only for this existence check.
            string testKeyUpper = testKeyInput.ToUpper();
            string repositoryPath = AppContext.Current.RepositoryPath;

            // TS-CP > Skips operation if test key is not legal
            if (!Helpers.FileSystemHelper.IsFileNameValid(testKeyUpper) || !Helpers.FileSystemHelper.IsPathValid(repositoryPath))
                return false;

            // TS-CP > Checks if the file exists and contains valid XML
            string fileName = TestSet.GetFileNameByKey(repositoryPath, testKeyUpper);
            if (!System.IO.File.Exists(fileName))
                return false;

            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // The document is loaded just to prove the file is well-formed XML; its content is
                // discarded.
                doc.Load(fileName);
                return true;
            }
            catch (Exception ex)
            {
                // Any load failure, such as a truncated file, is logged and reported as "does not
                // exist".
                LogManager.Error("Invalid root element TestSet in file; probably download error", ex);
                return false;
            }
        }

        public static string GetFileNameByKey(string path, string testKey)
        {
            // For example path "repo" and key "K" give "repo/K-set.xml" (with the platform
            // separator).
            return System.IO.Path.Combine(path, string.Format("{0}-set.xml", testKey));
        }

        public static TestSet GetTestSetHeader(string testKey, string path)
        {
            // A missing directory yields null, but a missing file inside an existing one makes
            // ReadAllText throw FileNotFoundException.
            if (!System.IO.Directory.Exists(path))
                return null;

            ISerializer<TestSet> serializer
                = new ReflectionSerializer<TestSet>
                    (ReflectionSerializationFormat.TestSet, true);
            // Passes null as the crypt key, unlike GetTestSet2Client, which passes the derived
            // key.
            TestSet testSet = serializer.Deserialize(System.IO.File.ReadAllText
                (TestSet.GetFileNameByKey(path, testKey)), null);
            return testSet;
        }

        public static bool AreKeysValid(string testKey, string studentKey, out TestSet testSet)
        {
            try
            {
                // Any exception while reading or decrypting, including a wrong student key or a
                // missing file, counts as invalid keys.
                testSet = TestSet.GetTestSet2Client(testKey, studentKey);
                return true;
            }
            catch (Exception)
            {
                // The out parameter must be assigned on every path, so failure yields null.
                testSet = null;
                return false;
            }
        }

        public static TestSet GetTestSet2Client(string testKey, string studentKey)
        {
            string repositoryPath = AppContext.Current.RepositoryPath;
            string fileName = TestSet.GetFileNameByKey(repositoryPath, testKey);

            ISerializer<TestSet> serializer
                = new ReflectionSerializer<TestSet>
                    (ReflectionSerializationFormat.TestSet, true);

            TestSet testSet
                = serializer.Deserialize(System.IO.File.ReadAllText(fileName),
                TestManager.GetCryptKey(testKey, studentKey));
            return testSet;
        }

        public static string GetFileNameByKeyUnique(string path, string testKey)
        {
            string fileName = TestSet.GetFileNameByKey(path, testKey);
            // The plain name is used whenever it is free.
            if (!System.IO.File.Exists(fileName))
                return fileName;

            // TS-CP > Starts to add suffix (1), (2), (3), ...
            string pattern = "{0}-set({1}).xml";
            int index = 1;
            do
            {
                // Tries numbered names in order; if "K-set.xml" and "K-set(1).xml" exist, the loop
                // stops at "K-set(2).xml".
                fileName = System.IO.Path.Combine(path, string.Format(pattern, testKey, index++));
            }
            while (System.IO.File.Exists(fileName));

            return fileName;
        }

        public static string GetFileNamePattern()
        {
            // Matches exactly eight characters, "-set", an optional "(digits)" suffix and ".xml",
            // covering both the GetFileNameByKey and GetFileNameByKeyUnique names for
            // eight-character keys.
            return "^.{8}-set(\\(\\d+\\))?\\.xml$";
        }

        [Serializable]
        public class AdditionalInfo : ComputerInfo
        {
            [System.Xml.Serialization.XmlElement]
            public Version ClientVersion { get; set; }

            internal override void Initialize()
            {
                base.Initialize();
                // Runs after base.Initialize, so the version is recorded alongside the inherited
                // computer data.
                ClientVersion = Helpers.AssemblyHelper.GetEntryAssemblyVersion();
            }
        }
    }
}
