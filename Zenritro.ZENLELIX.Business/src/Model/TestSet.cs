/*
 * Turns a test session (student, address, class, admin and tests) into XML for two directions and
 * reads it back. The client form carries readable header attributes plus an encrypted copy of the
 * whole set. The server form carries only id, key and version in the clear, with this machine's
 * data and the tests in the encrypted part. TestManager encrypts both under a key built from the
 * test key and the student key, so a reader needs the same pair the writer used. Files are named
 * from the test key and sit in the repository folder (client) or the delivery folder (server).
 * Header readers open them without decrypting; GetTestSet2Client and FromString2Server decrypt.
 */
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.Managers;
using Zenritro.ZENLELIX.Business.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Xml;

namespace Zenritro.ZENLELIX.Business.Model
{
    /// <summary>
    /// Master Object
    /// Composite Object Pattern
    /// </summary>
    public class TestSet
    {
        public long Id { get; set; }
        /// <summary>
        /// Used both in the file name and in the share key that encrypts the set.
        /// </summary>
        public string TestKey { get; set; }
        /// <summary>
        /// Only the writers use it, as the second half of the share key; none of the readers in
        /// this class set it, so it must be assigned before writing a set that was read here.
        /// </summary>
        public string StudentKey { get; set; }
        public string Name { get; set; }
        public Person Student { get; set; }
        public Address StudentAddress { get; set; }
        public SchoolClass Class { get; set; }
        public Person Admin { get; set; }
        public int SchoolYear { get; set; }
        public TestCampaign Campaign { get; set; }

        /// <summary>
        /// Filled only by FromString2Server from the received info element; the server writer does
        /// not read it and collects fresh machine data instead.
        /// </summary>
        public AdditionalInfo Info { get; private set; }
        public List<Test> Tests { get; set; }
        /// <summary>
        /// Starts at 0.0 and is written and read as a version string.
        /// </summary>
        public Version TestSetVersion { get; set; }
        /// <summary>
        /// Set only by getTestSets, to the file each header came from.
        /// </summary>
        public string LocalPath { get; set; }

        public TestSet()
        {
            Info = new AdditionalInfo();
            Tests = new List<Test>();
            TestSetVersion = new Version();
        }

        /// <summary>
        /// Picks by priority, not by position: the first Certification test, else the first School
        /// test, else the first Home test, else null. For tests of types Home, School, School it
        /// returns the first School test.
        /// </summary>
        public Test MainTest
        {
            get
            {
                foreach (var item in Tests)
                {
                    if (item.TestTemplate.Type == TestType.Certification)
                    {
                        return item;
                    }
                }
                
                foreach (var item in Tests)
                {
                    if (item.TestTemplate.Type == TestType.School)
                    {
                        return item;
                    }
                }
                
                foreach (var item in Tests)
                {
                    if (item.TestTemplate.Type == TestType.Home)
                    {
                        return item;
                    }
                }
                
                return null;
            }
        }

        /// <summary>
        /// A SchoolYear of N gives the text "N/N+1"; -1, the missing-attribute value of the client
        /// reader, gives "-1/0".
        /// </summary>
        public string SchoolYearStr
        {
            get
            {
                return string.Format("{0}/{1}", SchoolYear, SchoolYear + 1);
            }
        }

        //*****************************************************************
        //
        // 2 Client
        //
        //*****************************************************************

        public string ToString2Client()
        {
            // The testset element is the document root, so InnerXml is the whole client message.
            var xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(ToXmlElement2Client(xmlDocument));
            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Header attributes stay readable without the keys, for listing; the encrypted child
        /// repeats them plus address, admin and tests. Student, Class, Class.School and MainTest
        /// must be non-null, since each is dereferenced.
        /// </summary>
        public XmlElement ToXmlElement2Client(XmlDocument xmlDocument)
        {
            var element = xmlDocument.CreateElement("testset");
            element.AddAttribute(xmlDocument, "id", Id);
            element.AddAttribute(xmlDocument, "key", TestKey);
            element.AddAttribute(xmlDocument, "name", Name);
            element.AddAttribute(xmlDocument, "firstname", Student.FirstName);
            element.AddAttribute(xmlDocument, "lastname", Student.LastName);
            element.AddAttribute(xmlDocument, "schoolyear", SchoolYear);
            element.AddAttribute(xmlDocument, "class", Class.Class);
            element.AddAttribute(xmlDocument, "className", Class.Name);
            element.AddAttribute(xmlDocument, "testcategory", MainTest.TestTemplate.Category.Name);
            element.AddAttribute(xmlDocument, "school", Class.School.Name);
            // The ciphertext goes into a CDATA section of the encrypted child, and
            // GetTestSet2Client reads it back through that element's InnerText.
            var encryptedNode2Client = xmlDocument.AppendChildNode(element, "encrypted");
            var encryptedContent = WriteToCrypt2Client();
            encryptedNode2Client.AppendCDataSection(encryptedContent);
            return element;
        }

        /// <summary>
        /// Erzeugt eine TestSet-Instanz aus der übergebenen Zeichenkette.
        /// </summary>
        /// <param name="value">Die die verschlüsselten Daten zur Testsitzung enthaltene Zeichenkette.</param>
        /// <param name="testKey">Der Schlüssel der Testsitzung.</param>
        /// <param name="studentKey">Der Schlüssel des Schülers.</param>
        /// <returns>Die zur Zeichenkette gehörige TestSet-Instanz.</returns>
        public static TestSet FromString2Client(string value, string testKey, string studentKey)
        {
            // The value must already be the decrypted-ready CDATA content, not the outer document;
            // GetTestSet2Client extracts it first. Keys differing only in case give the same share
            // key.
            var valueDecrypted = TestManager.ReadFromCrypt<string>(value, GetShareKey(testKey, studentKey));
            // Clearing XmlResolver stops the loader from fetching external DTDs or entities named
            // in the decrypted text.
            var xmlDocument = new XmlDocument() { XmlResolver = null };
            xmlDocument.LoadXml(valueDecrypted);
            var elementTestSet = xmlDocument.DocumentElement;

            // These attributes are read through .Value directly, so a missing one throws a
            // NullReferenceException. The name, testSetVersion and schoolyear attributes instead
            // go through the Read helpers and fall back to empty, 0.0 and -1.
            var student = new Person() { FirstName = elementTestSet.Attributes["firstname"].Value, LastName = elementTestSet.Attributes["lastname"].Value };
            var studentAddress = new Address() { City = elementTestSet.Attributes["city"].Value, Street = elementTestSet.Attributes["street"].Value, Zip = elementTestSet.Attributes["zip"].Value, Number = elementTestSet.Attributes["number"].Value, AdditionalNo = elementTestSet.Attributes["additionalNo"].Value };
            var admin = new Person() { FirstName = elementTestSet.Attributes["adminFirstName"].Value, LastName = elementTestSet.Attributes["adminLastName"].Value };
            var testSet = new TestSet()
            {
                Id = Convert.ToInt64(elementTestSet.Attributes["id"].Value),
                TestKey = elementTestSet.Attributes["key"].Value,
                Name = ReadStringFromAttribute(elementTestSet.Attributes["name"]),
                TestSetVersion = ReadVersionFromAttribute(elementTestSet.Attributes["testSetVersion"]),
                Student = student,
                StudentAddress = studentAddress,
                SchoolYear = ReadIntFromAttribute(elementTestSet.Attributes["schoolyear"]),
                Campaign = new TestCampaign() { Name = elementTestSet.Attributes["campaign"].Value },
                Class = new SchoolClass() { Class = Convert.ToInt32(elementTestSet.Attributes["class"].Value), Name = elementTestSet.Attributes["className"].Value, School = new School() { Name = elementTestSet.Attributes["school"].Value } },
                Admin = admin
            };

            // Test-Features: aus der Aufgabenauswahl übernehmen
            var xmlNodeListTests = elementTestSet.SelectNodes("tests/test");

            // Each test gets its back reference to this set before being added, so tests can reach
            // the set's data.
            foreach (XmlElement item in xmlNodeListTests)
            {
                var test = Test.FromTestSet2Client(item);
                test.TestSet = testSet;
                testSet.Tests.Add(test);
            }

            return testSet;
        }

        /// <summary>
        /// Builds the full client payload: header, address, admin, version and one element per
        /// test, then encrypts the XML text under the share key of TestKey and StudentKey.
        /// </summary>
        private string WriteToCrypt2Client()
        {
            var xmlDocument = new XmlDocument();
            var element = xmlDocument.CreateElement("testset");
            element.AddAttribute(xmlDocument, "id", Id);
            element.AddAttribute(xmlDocument, "key", TestKey);
            element.AddAttribute(xmlDocument, "name", Name);
            element.AddAttribute(xmlDocument, "campaign", Campaign.Name);
            element.AddAttribute(xmlDocument, "firstname", Student.FirstName);
            element.AddAttribute(xmlDocument, "lastname", Student.LastName);
            element.AddAttribute(xmlDocument, "city", StudentAddress.City);
            element.AddAttribute(xmlDocument, "street", StudentAddress.Street);
            element.AddAttribute(xmlDocument, "zip", StudentAddress.Zip);
            element.AddAttribute(xmlDocument, "number", StudentAddress.Number);
            element.AddAttribute(xmlDocument, "additionalNo", StudentAddress.AdditionalNo);
            
            // Testsitzungsdaten in den Testset-Header
            element.AddAttribute(xmlDocument, "schoolyear", SchoolYear);
            element.AddAttribute(xmlDocument, "class", Class.Class);
            element.AddAttribute(xmlDocument, "className", Class.Name);
            element.AddAttribute(xmlDocument, "school", Class.School.Name);

            element.AddAttribute(xmlDocument, "adminFirstName", Admin.FirstName);
            element.AddAttribute(xmlDocument, "adminLastName", Admin.LastName);
            // Written as the version's string form, which ReadVersionFromAttribute parses back.
            element.AddAttribute(xmlDocument, "testSetVersion", TestSetVersion);

            // Die Testinformationen werden jetzt ausgelesen
            var elementTests = xmlDocument.AppendChildNode(element, "tests");

            // alle Tests
            foreach (var item in Tests)
            {
                var element2 = item.WriteXmlToCrypt(xmlDocument);
                elementTests.AppendChild(element2);
            }

            // The root is attached last, after its children are built; InnerXml then holds exactly
            // this element.
            xmlDocument.AppendChild(element);
            // The result is plain ciphertext text, placed into CDATA by ToXmlElement2Client.
            var encryptedNode2Server = TestManager.WriteToCrypt<string>(xmlDocument.InnerXml, GetShareKey(TestKey, StudentKey));
            return encryptedNode2Server;
        }

        //*****************************************************************
        //
        // 2 Server
        //
        //*****************************************************************

        public string ToString2Server()
        {
            // Same output as ToXmlDocument2Server, as text; each call gathers machine data and
            // encrypts anew.
            var xmlDocument = ToXmlDocument2Server();
            return xmlDocument.InnerXml;
        }

        public XmlDocument ToXmlDocument2Server()
        {
            // Die Informationen in die Klasse XmlDocument schreiben
            var xmlDocument = new XmlDocument();
            var element = ToXmlElement2Server(xmlDocument);
            xmlDocument.AppendChild(element);
            return xmlDocument;
        }

        /// <summary>
        /// Carries a readable header for listing and the encrypted server payload. Campaign,
        /// Student, Class and Class.School must be non-null.
        /// </summary>
        public XmlElement ToXmlElement2Server(XmlDocument xmlDocument)
        {
            // Die Informationen in die Klasse XmlDocument schreiben
            var element = xmlDocument.CreateElement("testset");
            element.AddAttribute(xmlDocument, "id", Id);
            element.AddAttribute(xmlDocument, "key", TestKey);
            element.AddAttribute(xmlDocument, "name", Name);
            element.AddAttribute(xmlDocument, "campaign", Campaign.Name);
            element.AddAttribute(xmlDocument, "firstname", Student.FirstName);
            element.AddAttribute(xmlDocument, "lastname", Student.LastName);
            element.AddAttribute(xmlDocument, "schoolyear", SchoolYear);
            element.AddAttribute(xmlDocument, "class", Class.Class);
            element.AddAttribute(xmlDocument, "className", Class.Name);
            element.AddAttribute(xmlDocument, "school", Class.School.Name);
            element.AddAttribute(xmlDocument, "testSetVersion", TestSetVersion);

            // Unlike the client form, the encrypted part here holds no student or class data, only
            // id, key, version, machine info and tests.
            var encryptedNode2Server = xmlDocument.AppendChildNode(element, "encrypted");
            var encryptedContent = WriteToCrypt2Server();
            encryptedNode2Server.AppendCDataSection(encryptedContent);

            return element;
        }

        /// <summary>
        /// Erzeugt eine TestSet-Instanz aus der übergebenen Zeichenkette.
        /// </summary>
        /// <param name="value">Die die Daten zur Testsitzung enthaltene Zeichenkette.</param>
        /// <param name="testKey">Der Schlüssel der Testsitzung.</param>
        /// <param name="studentKey">Der Schlüssel des Schülers.</param>
        /// <returns>Die zur Zeichenkette gehörige TestSet-Instanz.</returns>
        public static TestSet FromString2Server(string value, string testKey, string studentKey)
        {
            // Takes the outer server document, unlike FromString2Client, and pulls the ciphertext
            // out of its encrypted child itself; a document without that child throws a
            // NullReferenceException.
            var xmlDocument1 = new XmlDocument() { XmlResolver = null };
            xmlDocument1.LoadXml(value);
            var encryptedTestSetInfo = xmlDocument1.DocumentElement.SelectSingleNode("encrypted").InnerText;
            var valueDecrypted = TestManager.ReadFromCrypt<string>(encryptedTestSetInfo, GetShareKey(testKey, studentKey));
            var xmlDocument2 = new XmlDocument() { XmlResolver = null };
            xmlDocument2.LoadXml(valueDecrypted);
            var elementTestSet = xmlDocument2.DocumentElement;

            // Only id, key and version are taken from the decrypted root; the readable header
            // attributes of the outer document are not read.
            var testSet = new TestSet()
            {
                Id = Convert.ToInt64(elementTestSet.Attributes["id"].Value),
                TestKey = elementTestSet.Attributes["key"].Value,
                TestSetVersion = ReadVersionFromAttribute(elementTestSet.Attributes["testSetVersion"])
            };

            // Rechner- und Benutzerdaten (optional)
            var elementAdditionalInfo = elementTestSet.SelectSingleNode("info");
            // The info element is optional. Any parse failure inside it is logged and swallowed,
            // so fields set before the failure keep their values and the rest stay at defaults.
            if (elementAdditionalInfo != null)
            {
                try
                {
                    // Informationen zur Arbeitstation
                    testSet.Info.ComputerName = ReadStringFromAttribute(elementAdditionalInfo.Attributes["computerName"]);
                    testSet.Info.DomainName = ReadStringFromAttribute(elementAdditionalInfo.Attributes["domainName"]);
                    testSet.Info.UserName = ReadStringFromAttribute(elementAdditionalInfo.Attributes["userName"]);
                    testSet.Info.NetVersion = ReadVersionFromAttribute(elementAdditionalInfo.Attributes["netVersion"]);
                    // The stored number is cast back to PlatformID; a missing attribute yields -1,
                    // which names no defined member.
                    testSet.Info.OSPlatform = (PlatformID)ReadIntFromAttribute(elementAdditionalInfo.Attributes["osPlatform"]);
                    testSet.Info.OSVersion = ReadVersionFromAttribute(elementAdditionalInfo.Attributes["osVersion"]);
                    testSet.Info.OSServicePack = ReadStringFromAttribute(elementAdditionalInfo.Attributes["osServicePack"]);
                    testSet.Info.OSImageBites = ReadIntFromAttribute(elementAdditionalInfo.Attributes["osImageBites"]);
                    testSet.Info.OSFullName = ReadStringFromAttribute(elementAdditionalInfo.Attributes["osFullName"]);
                    testSet.Info.ProcessorCount = ReadIntFromAttribute(elementAdditionalInfo.Attributes["processorCount"]);
                    // A missing attribute gives 0; a value that ulong.Parse rejects throws, and
                    // the catch below ends the info reading at this point.
                    testSet.Info.TotalPhysicalMemory = elementAdditionalInfo.Attributes["totalPhysicalMemory"] != null && elementAdditionalInfo.Attributes["totalPhysicalMemory"].Value != null ? (UInt64)ulong.Parse(elementAdditionalInfo.Attributes["totalPhysicalMemory"].Value) : 0;
                    testSet.Info.AppHddSerialNumber = ReadStringFromAttribute(elementAdditionalInfo.Attributes["appHddSerialNumber"]);
                    testSet.Info.SysHddSerialNumber = ReadStringFromAttribute(elementAdditionalInfo.Attributes["sysHddSerialNumber"]);
                    testSet.Info.MAC1 = ReadStringFromAttribute(elementAdditionalInfo.Attributes["mac1"]);
                    testSet.Info.MAC2 = ReadStringFromAttribute(elementAdditionalInfo.Attributes["mac2"]);
                    testSet.Info.ClientVersion = ReadVersionFromAttribute(elementAdditionalInfo.Attributes["clientVersion"]);
                }
                catch (Exception exc)
                {
                    LogManager.Error("Update test set information from xml document.", exc);
                }
            }

            // Testinformationen (pflicht)
            var xmlNodeListTest = elementTestSet.SelectNodes("tests/test");
            // Tests are not optional: the loop sits outside the try, so a failing test element
            // propagates to the caller.
            foreach (XmlElement item in xmlNodeListTest)
            {
                var test = Test.FromTestSet2Server(item);
                test.TestSet = testSet;
                testSet.Tests.Add(test);
            }

            return testSet;
        }

        /// <summary>
        /// A missing attribute gives an empty string, never null.
        /// </summary>
        private static string ReadStringFromAttribute(XmlAttribute attribute)
        {
            if (attribute != null && attribute.Value != null)
            {
                return attribute.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// A missing attribute gives -1; a present but non-numeric value throws a FormatException
        /// from Int32.Parse.
        /// </summary>
        private static int ReadIntFromAttribute(XmlAttribute attribute)
        {
            if (attribute != null && attribute.Value != null)
            {
                return Int32.Parse(attribute.Value);
            }
            return -1;
        }

        /// <summary>
        /// A missing attribute gives version 0.0; a malformed string makes the Version constructor
        /// throw.
        /// </summary>
        private static Version ReadVersionFromAttribute(XmlAttribute attribute)
        {
            if (attribute != null && attribute.Value != null)
            {
                return new Version(attribute.Value);
            }
            return new Version();
        }

        /// <summary>
        /// Uses this process's machine data, not Info, so the payload describes the station that
        /// writes it.
        /// </summary>
        private string WriteToCrypt2Server()
        {
            // TestAdditionalInfo-Objekt initialisieren
            var additionalInfo = new AdditionalInfo();
            // Initialize fills the inherited machine fields and ClientVersion; without it every
            // info attribute would hold default values.
            additionalInfo.Initialize();

            // Die Informationen in die Klasse XmlDocument schreiben
            var xmlDocument = new XmlDocument();
            var element = xmlDocument.CreateElement("testset");
            element.AddAttribute(xmlDocument, "id", Id);
            element.AddAttribute(xmlDocument, "key", TestKey);
            element.AddAttribute(xmlDocument, "testSetVersion", TestSetVersion);

            // The info element's attribute names must match those read in FromString2Server, or
            // the values come back as empty, -1 or 0.0.
            var elementInfo = xmlDocument.AppendChildNode(element, "info");
                 
            elementInfo.AddAttribute(xmlDocument, "computerName", additionalInfo.ComputerName);
            elementInfo.AddAttribute(xmlDocument, "domainName", additionalInfo.DomainName);
            elementInfo.AddAttribute(xmlDocument, "userName", additionalInfo.UserName);
            elementInfo.AddAttribute(xmlDocument, "netVersion", additionalInfo.NetVersion);
            elementInfo.AddAttribute(xmlDocument, "osPlatform", (int)additionalInfo.OSPlatform);
            elementInfo.AddAttribute(xmlDocument, "osVersion", additionalInfo.OSVersion);
            elementInfo.AddAttribute(xmlDocument, "osServicePack", additionalInfo.OSServicePack);
            elementInfo.AddAttribute(xmlDocument, "osImageBites", additionalInfo.OSImageBites);
            elementInfo.AddAttribute(xmlDocument, "osFullName", additionalInfo.OSFullName);
            elementInfo.AddAttribute(xmlDocument, "processorCount", additionalInfo.ProcessorCount);
            elementInfo.AddAttribute(xmlDocument, "totalPhysicalMemory", additionalInfo.TotalPhysicalMemory);
            elementInfo.AddAttribute(xmlDocument, "appHddSerialNumber", additionalInfo.AppHddSerialNumber);
            elementInfo.AddAttribute(xmlDocument, "sysHddSerialNumber", additionalInfo.SysHddSerialNumber);
            elementInfo.AddAttribute(xmlDocument, "mac1", additionalInfo.MAC1);
            elementInfo.AddAttribute(xmlDocument, "mac2", additionalInfo.MAC2);
            elementInfo.AddAttribute(xmlDocument, "clientVersion", additionalInfo.ClientVersion);

            // Die Testinformationen werden jetzt ausgelesen
            var elementTests = xmlDocument.AppendChildNode(element, "tests");

            // Tests are written in list order through their server writer.
            foreach (var item in Tests)
            {
                var element2 = item.WriteXmlToCrypt2Server(xmlDocument);
                elementTests.AppendChild(element2);
            }

            xmlDocument.AppendChild(element);
            // Uses the same share key as the client payload, so the server reader needs the same
            // test key and student key pair.
            var encryptedNode2Server = TestManager.WriteToCrypt<string>(xmlDocument.InnerXml, GetShareKey(TestKey, StudentKey));
            return encryptedNode2Server;
        }

        /// <summary>
        /// Joins both keys into one fixed template and upper-cases it with invariant culture. Keys
        /// "abc" and "Abc" therefore give the same share key, and swapping the two keys gives a
        /// different one.
        /// </summary>
        private static string GetShareKey(string testKey, string studentKey)
        {
            var shareKey = string.Format("TF/Group/{0} - TF/Student/{1}", testKey, studentKey);
            return shareKey.ToUpperInvariant();
        }

        #region File access

        /// <summary>
        /// The file name comes from the resource format with the key inserted, combined with the
        /// folder.
        /// </summary>
        internal static string GetSaveFilePath(string path, string testKeyInput)
        {
            var fileName = string.Format(Resources.TestSetFileFormat, testKeyInput);
            var filePath = Path.Combine(path, fileName);
            return filePath;
        }

        /// <summary>
        /// Zeigt den Pfad für die Testsitzung an.
        /// </summary>
        /// <param name="path">Der Pfad der Testsitzung.</param>
        /// <param name="testKeyInput">Der Zufallscode zur Testsitzung.</param>
        /// <returns>Der Pfad der Testsitzung.</returns>
        internal static string HandleFileDuplicate(string path, string testKeyInput)
        {
            // A free plain name is used as is; only a taken name leads to numbered variants.
            var filePath = GetSaveFilePath(path, testKeyInput);
            if (!File.Exists(filePath))
            {
                return filePath;
            }

            // Datei existiert bereits
            var fileTemplate = Resources.TestSetFileFormatDuplicate;
            var index = 1; //The first is the original file

            do
            {
                // Tries the duplicate format with index 1, then 2, and so on. If the plain file
                // and index 1 exist, the first check of index 2 that finds no file returns that
                // path.
                filePath = Path.Combine(path, string.Format(fileTemplate, testKeyInput, index++));
            } while (File.Exists(filePath));

            return filePath;
        }

        /// <summary>
        /// Reads only the readable header attributes of each matching file; no decryption, so the
        /// headers carry no tests, no Id and no student key.
        /// </summary>
        private static IList<TestSet> getTestSets(string filesPath)
        {
            if (!Directory.Exists(filesPath))
            {
                return new List<TestSet>(0);
            }

            IList<TestSet> testSets = null;
            // Only top-level files are considered, and only those whose names match the pattern
            // with case ignored.
            var filesCollection = FileSystemHelper.GetFiles(filesPath, @"^[A-Z,a-z]{6}.zenlelix$", RegexOptions.IgnoreCase, SearchOption.TopDirectoryOnly, null);

            if (filesCollection == null || filesCollection.Count == 0)
            {
                testSets = new List<TestSet>(0);
            }
            else
            {
                // Capacity equals the file count, but files that fail to parse are skipped, so the
                // list can be shorter.
                testSets = new List<TestSet>(filesCollection.Count);

                foreach (var item in filesCollection)
                {
                    try
                    {
                        // XmlResolver is cleared so loading a file does not fetch external
                        // resources it references.
                        var xmlDocument = new XmlDocument() { XmlResolver = null };
                        xmlDocument.Load(item);
                        var elementTestSet = xmlDocument.DocumentElement;
                        var student = new Person() { FirstName = elementTestSet.Attributes["firstname"].Value, LastName = elementTestSet.Attributes["lastname"].Value };
                        var schoolClass = new SchoolClass() { Class = Convert.ToInt32(elementTestSet.Attributes["class"].Value), Name = elementTestSet.Attributes["className"].Value };
                        
                        var testSet = new TestSet()
                        {
                            TestKey = elementTestSet.Attributes["key"].Value,
                            Name = elementTestSet.Attributes["name"].Value,
                            SchoolYear = Convert.ToInt32(elementTestSet.Attributes["schoolyear"].Value),
                            Student = student,
                            Class = schoolClass,
                            LocalPath = item
                        };

                        // A file with a missing attribute or bad number throws before this line
                        // and is logged and skipped; the other files are still read.
                        testSets.Add(testSet);
                    }
                    catch (Exception exc)
                    {
                        LogManager.Error("Error when adding a test to the list.", exc);
                    }
                }
            }

            return testSets;
        }

        /// <summary>
        /// Lists the client-side sets from the repository folder.
        /// </summary>
        public static IList<TestSet> GetTestSetHeaders2Client()
        {
            return getTestSets(AppContext.Current.RepositoryPath);
        }

        /// <summary>
        /// Lists the server-side sets, the files Save writes into the delivery folder.
        /// </summary>
        public static IList<TestSet> GetTestSetHeaders2Server()
        {
            return getTestSets(AppContext.Current.DeliveryPath);
        }

        /// <summary>
        /// Liefert ein TestSet Objekt.
        /// </summary>
        /// <param name="testKey">The test key.</param>
        /// <returns></returns>
        public static TestSet GetTestSetHeader(string testKey, string path)
        {
            // A missing folder gives null. A missing file is not checked here, and Load then
            // throws; the 2Client and 2Server wrappers check for the file first.
            if (!Directory.Exists(path))
            {
                return null;
            }

            var filePath = GetSaveFilePath(path, testKey);
            var xmlDocument = new XmlDocument() { XmlResolver = null };
            xmlDocument.Load(filePath);
            var elementTestSet = xmlDocument.DocumentElement;
            var student = new Person() { FirstName = elementTestSet.Attributes["firstname"].Value, LastName = elementTestSet.Attributes["lastname"].Value };
            var school = new School() { Name = elementTestSet.Attributes["school"].Value };
            var schoolClass = new SchoolClass() { Class = Convert.ToInt32(elementTestSet.Attributes["class"].Value), Name = elementTestSet.Attributes["className"].Value, School = school };
            // Unlike getTestSets, this header also carries the school name but no school year and
            // no LocalPath.
            var testSet = new TestSet()
            {
                TestKey = elementTestSet.Attributes["key"].Value,
                Name = elementTestSet.Attributes["name"].Value,
                Student = student,
                Class = schoolClass
            };
            return testSet;
        }

        /// <summary>
        /// Returns null when Exists2Client rejects the key or the file.
        /// </summary>
        public static TestSet GetTestSetHeader2Client(string testKey)
        {
            if (!Exists2Client(testKey))
            {
                return null;
            }

            return GetTestSetHeader(testKey, AppContext.Current.RepositoryPath);
        }

        /// <summary>
        /// Returns null when Exists2Server rejects the key or the file.
        /// </summary>
        public static TestSet GetTestSetHeader2Server(string testKey)
        {
            if (!Exists2Server(testKey))
            {
                return null;
            }

            return GetTestSetHeader(testKey, AppContext.Current.DeliveryPath);
        }

        public static bool Exists2Client(string testKeyInput)
        {
            // The key is upper-cased before the file name is built, so the lookup uses the
            // upper-case file name.
            var testKey = testKeyInput.ToUpper();
            var filesPath = AppContext.Current.RepositoryPath;

            // Rejects keys with characters not allowed in file names and folder paths with invalid
            // characters, before any disk access.
            if (!testKey.IsFileNameValid() || !filesPath.IsPathValid())
            {
                return false;
            }

            var filePath = GetSaveFilePath(filesPath, testKey);
            if (!File.Exists(filePath))
            {
                return false;
            }

            // A file that exists but is not well-formed XML counts as absent; the content beyond
            // parsing is not checked.
            try
            {
                var xmlDocument = new XmlDocument() { XmlResolver = null };
                xmlDocument.Load(filePath);

                return true;
            }
            catch (Exception exc)
            {
                LogManager.Error("Test key does not exist.", exc);
                return false;
            }
        }

        public static bool Exists2Server(string testKeyInput)
        {
            // Same checks as Exists2Client, against the delivery folder.
            var testKey = testKeyInput.ToUpper();
            var filesPath = AppContext.Current.DeliveryPath;

            if (!testKey.IsFileNameValid() || !filesPath.IsPathValid())
            {
                return false;
            }

            var filePath = GetSaveFilePath(filesPath, testKey);
            if (!File.Exists(filePath))
            {
                return false;
            }

            try
            {
                var xmlDocument = new XmlDocument() { XmlResolver = null };
                xmlDocument.Load(filePath);

                return true;
            }
            catch (Exception exc)
            {
                LogManager.Error("Test key does not exist.", exc);
                return false;
            }
        }

        /// <summary>
        /// Any exception thrown while loading, decrypting or parsing the set gives false and a null
        /// set, so the caller learns only whether the pair of keys opened the file.
        /// </summary>
        public static bool AreKeysValid(string testKey, string studentKey, out TestSet testSet)
        {
            try
            {
                testSet = GetTestSet2Client(testKey, studentKey);
                return true;
            }
            catch (Exception)
            {
                testSet = null;
                return false;
            }
        }

        /// <summary>
        /// Opens the repository file for the key, takes the ciphertext from its encrypted child and
        /// decrypts it with both keys; each failure propagates as an exception.
        /// </summary>
        public static TestSet GetTestSet2Client(string testKey, string studentKey)
        {
            var filesPath = AppContext.Current.RepositoryPath;
            var filePath = GetSaveFilePath(filesPath, testKey);
            var xmlDocument1 = new XmlDocument() { XmlResolver = null };
            xmlDocument1.Load(filePath);
            var xmlNodeTestSetInner = xmlDocument1.DocumentElement.SelectSingleNode("encrypted").InnerText;
            var testSet = FromString2Client(xmlNodeTestSetInner, testKey, studentKey);
            return testSet;
        }

        #endregion File access

        #region Save Test Set for Saving to Client and to Server

        /// <summary>
        /// Returns the saved document without its readable header, or an empty string when the
        /// document was never built; the exception goes out through error and is also logged.
        /// </summary>
        public string Save(out Exception error)
        {
            XmlDocument xmlDocument = null;
            error = null;

            try
            {
                var path = AppContext.Current.DeliveryPath;

                // wenn unser aktuelle Arbeitsverzeichnis nicht existiert, dann erstellen wir es !
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // überprüfen der ZENLELIX-Dateinen in diesem Verzeichnis, bevor wir in am Ende der Methode Save eine neue Datei anlegen.
                FileSystemHelper.FilesStatistics(path);

                // Picks a name that no existing file uses, so an earlier file for the same key is
                // never overwritten.
                var filePath = HandleFileDuplicate(path, TestKey);

                // Neues XmlDocument erzeugen
                xmlDocument = ToXmlDocument2Server();

                // Xml-Document in die Datei schreiben
                xmlDocument.Save(filePath);

                // Entfernen von nicht benötigten Attributen
                xmlDocument.DocumentElement.RemoveAttribute("key");
                // The file keeps the full header; only the returned text loses name, campaign,
                // student, year and class, leaving id, testSetVersion and the encrypted part.
                xmlDocument.DocumentElement.RemoveAttribute("name");
                xmlDocument.DocumentElement.RemoveAttribute("campaign");
                xmlDocument.DocumentElement.RemoveAttribute("firstname");
                xmlDocument.DocumentElement.RemoveAttribute("lastname");
                xmlDocument.DocumentElement.RemoveAttribute("schoolyear");
                xmlDocument.DocumentElement.RemoveAttribute("class");
                xmlDocument.DocumentElement.RemoveAttribute("className");
                xmlDocument.DocumentElement.RemoveAttribute("school");
            }
            catch (Exception exc)
            {
                // If the failure came after the document was built, for example while writing the
                // file, the untrimmed XML is still returned below together with the error.
                error = exc;
                LogManager.Error("Saving a test set.", exc);
            }
            
            if (xmlDocument != null)
            {
                return xmlDocument.InnerXml;
            }

            return string.Empty;
        }

        #endregion Save Test Set for Saving to Client and to Server

        #region Class Definition

        /// <summary>
        /// The machine data sent with a server payload, extended by the version of the running
        /// program.
        /// </summary>
        public class AdditionalInfo : ComputerInfo
        {
            #region Properties

            /// <summary>
            /// zenlelix-Version
            /// </summary>
            public Version ClientVersion { get; internal set; }

            #endregion Properties

            #region Overridden Methods

            /// <summary>
            /// The base fields must be filled first; ClientVersion is then taken from the entry
            /// assembly.
            /// </summary>
            internal override void Initialize()
            {
                base.Initialize();

                // Null when no entry assembly is known, for example inside some test hosts.
                ClientVersion = AssemblyHelper.GetEntryAssemblyVersion();
            }

            #endregion Overridden Methods
        }

        #endregion Class definition
    }
}
