/*
 * Batch model that groups test sets and resources and is read and written through
 * ReflectionSerializer according to the serialization attributes on its properties. LoadBatch
 * rebuilds a whole batch from a serialized string. Save hands each test set to a test set manager,
 * then merges the batch's resources into one resource file in the same directory. GetBatchHeader
 * streams a file and reads only the attributes of a Batch element into a BatchXmlHeader, parsing
 * under the invariant culture, so the full batch need not be deserialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Business.Utility;
using Zenritro.ZENLELIX.Win.Code.TestLoader;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// The class marker uses its defaults, so all three of its name settings stay empty for Batch.
    /// </summary>
    [SerializeClassToNode]
    public class Batch : PersistentNamedObject, IUniqueIdentifiedObject
    {
        #region properties
        private Guid _guid;
        private string _redizo;
        private long _testCampaignContainerId;
        private string _testCampaignContainerName;
        private TestCampaignContainerType? _testCampaignContainerType;
        private DateTime? _generated;
        private long _mediaResourceGroupId;
        private IList<TestSet> _testSets;
        private IList<Resource> _resources;
        private string _resourcesPassword;

        /// <summary>
        /// The flags are combined with "|", so Guid is serialized in both the Batch and the TestSet
        /// formats, while the other scalar properties are serialized only in the Batch format.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// Redizo is stored as a string here, but FastHeaderLoad parses the same attribute with
        /// Convert.ToInt32, so a value that is not an integer makes header loading throw.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch)]
        public string Redizo
        {
            get { return _redizo; }
            set { _redizo = value; }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch)]
        public long TestCampaignContainerId
        {
            get { return _testCampaignContainerId; }
            set { _testCampaignContainerId = value; }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch)]
        public string TestCampaignContainerName
        {
            get { return _testCampaignContainerName; }
            set { _testCampaignContainerName = value; }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch)]
        public TestCampaignContainerType? TestCampaignContainerType
        {
            get { return _testCampaignContainerType; }
            set { _testCampaignContainerType = value; }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch)]
        public DateTime? Generated
        {
            get { return _generated; }
            set { _generated = value; }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch)]
        public long MediaResourceGroupId
        {
            get { return _mediaResourceGroupId; }
            set { _mediaResourceGroupId = value; }
        }

        /// <summary>
        /// ignored as this list is synced using ReflectionSerializer functionality
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch, BackReferencePropertyName = "Batch")]
        [SerializeEncrypted(ReflectionSerializationFormat.Batch)]
        public IList<TestSet> TestSets
        {
            get { return _testSets; }
            private set { _testSets = value; }
        }

        /// <summary>
        /// ignored as this list is synced using ReflectionSerializer functionality
        /// </summary>
        [SerializeEncrypted(ReflectionSerializationFormat.Batch)]
        [SerializeToNode(ReflectionSerializationFormat.Batch, BackReferencePropertyName = "Batch")]
        public IList<Resource> Resources
        {
            get { return _resources; }
            private set { _resources = value; }
        }

        /// <summary>
        /// Unlike the other public properties, ResourcesPassword carries no serialization
        /// attribute.
        /// </summary>
        public string ResourcesPassword
        {
            get { return _resourcesPassword; }
            set { _resourcesPassword = value; }
        }
        #endregion

        /// <summary>
        /// Both lists start empty, so Save and SaveResources can iterate them without a null check.
        /// Their setters are private, so outside code can add items but cannot replace the lists.
        /// </summary>
        public Batch()
        {
            this.TestSets = new List<TestSet>();
            this.Resources = new List<Resource>();
        }

        /// <summary>
        /// A new serializer in the Batch format is built on every call, and null is passed as the
        /// second argument to Deserialize.
        /// </summary>
        public static Batch LoadBatch(string batchStringValue)
        {
            ISerializer<Batch> batchSerializer = new ReflectionSerializer<Batch>(ReflectionSerializationFormat.Batch, true);
            Batch batch = batchSerializer.Deserialize(batchStringValue, null);
            return batch;
        }

        /// <summary>
        /// Each test set is saved in its own try block, so one failure is logged and counted and
        /// the loop goes on. With 5 test sets of which 2 throw, the method returns 3 and sets
        /// errorCount to 2. The useEncryption flag is passed only to the test set saves; the
        /// resources are written the same way whatever its value.
        /// </summary>
        public int Save(string path, ref int errorCount, bool useEncryption = true)
        {
            int itemsSuccessfuly = 0;
            int itemsWithError = 0;

            ITestSetManager testSetManager = TestSetManagerFactory.Factory().CreateTestSetManager();
            foreach (TestSet item in this.TestSets)
            {
                try
                {
                    testSetManager.SaveTestSetToSpecificDirectory(path, item, useEncryption);
                    itemsSuccessfuly++;
                }
                catch (Exception ex)
                {
                    itemsWithError++;
                    LogManager.Error("An error has occurred while saving testset - see innerexception for more information.", ex);
                }
            }

            // Resources are saved even when every test set failed. Any exception from here is not
            // caught, so it leaves the method before errorCount is assigned and the caller's value
            // stays as it was.
            SaveResources(path);

            errorCount = itemsWithError;
            return itemsSuccessfuly;
        }

        /// <summary>
        /// Merges the batch's resources into the resource file by read, merge, rewrite. If the file
        /// already holds ids 1 and 2 and the batch has 2 and 3, the file ends with 1, the batch's
        /// copy of 2, and 3. If the file does not exist yet, the merge starts from an empty list.
        /// </summary>
        private void SaveResources(string directoryToSave)
        {
            FileSystemHelper.EnsureDirectory(directoryToSave, true);

            string filePath = Path.Combine(directoryToSave, Consts.Resource30FileName);

            ResourceList resourceList = null;
            ISerializer<ResourceList> serializer = new ReflectionSerializer<ResourceList>(ReflectionSerializationFormat.Resource, true);
            string xmlSerialized = string.Empty;


            if (File.Exists(filePath))
            {
                xmlSerialized = File.ReadAllText(filePath);
                
                resourceList = serializer.Deserialize(xmlSerialized, null);
            }
            else
            {
                resourceList = new ResourceList();
            }

            foreach (Resource resource in Resources)
            {
                // A negative index means the id is not in the list yet. If the batch holds two
                // resources with the same new id, the first is appended and the second then
                // replaces it.
                int index = resourceList.GetResourceIndex(resource.Id);

                if (index >= 0)
                {
                    // if exists then replace
                    resourceList.Resources[index] = resource;
                }
                else
                {
                    // if not then add to the list
                    resourceList.Resources.Add(resource);
                }
            }

            // The whole list is serialized again and overwrites the file, so entries already
            // stored under other ids are kept only because they were loaded above.
            xmlSerialized = serializer.Serialize(resourceList);
            File.WriteAllText(filePath, xmlSerialized);
            
        }

        #region ModelObjectHeader private class

        /// <summary>
        /// FastHeaderLoad compares these names with "==", which is ordinal and case-sensitive, so
        /// the XML element and attribute names must match exactly.
        /// </summary>
        private static readonly string NodeName = "Batch";
        private static readonly string NodeAttribGuid = "Guid";
        private static readonly string NodeAttribRedizo = "Redizo";
        private static readonly string NodeAttribTccId = "TestCampaignContainerId";
        private static readonly string NodeAttribTccName = "TestCampaignContainerName";
        private static readonly string NodeAttribTccType = "TestCampaignContainerType";
        private static readonly string NodeAttribGenerated = "Generated";


        /// <summary>
        /// Represents low level object for storing xml properties batch header
        /// </summary>
        public class BatchXmlHeader
        {
            #region properties

            /// <summary>
            /// Batch.Guid object
            /// </summary>
            public Guid Id    { get; set; }
            /// <summary>
            /// Batch.Redizo object
            /// </summary>
            public int Redizo { get; set; }
            /// <summary>
            /// Batch.TestCampaignContainerId object
            /// </summary>
            public long TestCampaignContainerId { get; set; }

            /// <summary>
            /// Batch.TestCampaignContainerName object
            /// </summary>
            public string TestCampaignContainerName { get; set; }

            /// <summary>
            /// Batch.Generated object
            /// </summary>
            public DateTime? Generated { get; set; }

            /// <summary>
            /// Batch.TestCampaignContainerType object
            /// </summary>
            public TestCampaignContainerType? TestCampaignContainerType { get; set; }

            #endregion

            /// <summary>
            /// Returns empty instance of Header with properties inicialized to wrong values
            /// </summary>
            public static readonly BatchXmlHeader Empty = new BatchXmlHeader();

            #region constructors

            /// <summary>
            /// The sentinel values mark the required fields as unset until a file attribute
            /// overwrites them. TestCampaignContainerType is not assigned here and so starts as
            /// null.
            /// </summary>
            public BatchXmlHeader()
            {
                Id = default(System.Guid);
                Redizo = Consts.WrongInt;
                TestCampaignContainerId = Consts.WrongLong;
                TestCampaignContainerName = Consts.WrongString;
                Generated = default(DateTime?);
                
            }
            #endregion

            /// <summary>
            /// Gets value indicating whether all properties are inicialized correctly and does not contain
            /// wrong values
            /// </summary>
            public bool AllPropertiesSet
            {
                get
                {
                    // Only Id, Redizo and TestCampaignContainerId are required. A header that
                    // lacks the name, the generated time or the container type still counts as
                    // complete.
                    return   (Id != default(System.Guid))
                            && (Redizo != Consts.WrongInt)
                            && (TestCampaignContainerId != Consts.WrongLong);
                }
            }
        }

        #endregion

        #region header loading

        /// <summary>
        /// A null or empty name throws ArgumentNullException and a missing file throws
        /// ArgumentException, both before any reading starts.
        /// </summary>
        public static Batch.BatchXmlHeader GetBatchHeader(string fileName)
        {
            if (fileName == null || StringHelper.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            if (!System.IO.File.Exists(fileName))
            {
                throw new ArgumentException(String.Format(Localization.Filecouldnotbefound, fileName), fileName);
            }

            Batch.BatchXmlHeader resultHeader = FastHeaderLoad(fileName);

            return resultHeader;
        }

        /// <summary>
        /// Streams the file node by node and returns the first Batch element with attributes that
        /// supplies all three required values. A Batch element without them is skipped and reading
        /// goes on. If the end is reached with no such element, InvalidDataException is thrown.
        /// Every exception, this one included, is logged and rethrown.
        /// </summary>
        private static Batch.BatchXmlHeader FastHeaderLoad(string fileName)
        {
            // load culture info to be save
            System.Globalization.CultureInfo originalCurrent = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo originalUI = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // The chained assignment sets both cultures to invariant, so Convert.ToInt32, ToInt64
            // and ToDateTime parse the same way on any machine. The finally block restores the
            // saved cultures.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

            try
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    using(XmlReader xmlReader = System.Xml.XmlReader.Create(fileStream))
                    {
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element
                                && xmlReader.Name == NodeName && xmlReader.HasAttributes)
                            {
                                Batch.BatchXmlHeader header = new Batch.BatchXmlHeader();

                                // The attributes are walked in document order, and any attribute
                                // whose name is not listed below is ignored.
                                if (xmlReader.MoveToFirstAttribute())
                                {
                                    do
                                    {
                                        if (xmlReader.Name == NodeAttribGuid)
                                        {
                                            // A malformed Guid or number throws here instead of
                                            // leaving the field unset, so one bad attribute ends
                                            // the whole load instead of moving on to a later Batch
                                            // element.
                                            header.Id = new Guid(xmlReader.Value);
                                        }
                                        else if (xmlReader.Name == NodeAttribRedizo)
                                        {
                                            header.Redizo = Convert.ToInt32(xmlReader.Value);
                                        }
                                        else if (xmlReader.Name == NodeAttribTccId)
                                        {
                                            header.TestCampaignContainerId = Convert.ToInt64(xmlReader.Value);
                                        }
                                        else if (xmlReader.Name == NodeAttribTccName)
                                        {
                                            header.TestCampaignContainerName = xmlReader.Value;
                                        }
                                        else if (xmlReader.Name == NodeAttribGenerated)
                                        {
                                            // Under the invariant culture, a numeric date string
                                            // is read in month-first order.
                                            header.Generated = Convert.ToDateTime(xmlReader.Value);
                                        }
                                        else if (xmlReader.Name == NodeAttribTccType)
                                        {
                                            string tccTypeString = xmlReader.Value;
                                            if (tccTypeString!=null)
                                            {
                                                // Enum.Parse is case-sensitive in this form and also
                                                // accepts a numeric string. An unknown name throws
                                                // and ends the load.
                                                header.TestCampaignContainerType = (TestCampaignContainerType)Enum.Parse(typeof(TestCampaignContainerType), tccTypeString);
                                            }
                                        }

                                    } while (xmlReader.MoveToNextAttribute());
                                    
                                }

                                // if we have all the properties return the header
                                if(header.AllPropertiesSet)
                                {
                                    return header;
                                }
                            }
                        }

                        // nothing was found so throw an exception
                        throw new InvalidDataException(String.Format("File cannot be opened due to incorrect functionality: {0}.", fileName));
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception is logged with the file name and then rethrown with "throw;",
                // which keeps the original stack trace.
                LogManager.ErrorFormat(exception, "An error occured while getting batch header from the following file {0}.", fileName);
                throw;
            }
            finally
            {
                // reset culture info
                System.Threading.Thread.CurrentThread.CurrentCulture = originalCurrent;
                System.Threading.Thread.CurrentThread.CurrentUICulture = originalUI;
            }
        }



        #endregion

    }
}
