/*
 * Builds header lists from test set XML files and rewrites the delivery state of a single file.
 * CreateList gathers matching files that sit below the top level of a folder and reads each with
 * ReadHeader under the invariant culture. ReadHeader streams the root element's attributes through
 * HandleXmlAttribute, which fills a DataXmlHeader and marks each attribute in a
 * DataXmlHeaderLoadedState, then checks those marks. A file that throws at any step is logged and
 * left out of the list. ResetTestSet is separate: it deserializes a whole TestSet, changes its two
 * delivery fields and writes it back over the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Globalization;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Business.Helpers;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// TestSetUtil
    /// </summary>
    static class TestSetUtil
    {
        /// <summary>
        /// Udelam seznam testsetu do zadaneho adresare
        /// </summary>
        /// <param name="path">Cesta k adresari</param>
        /// <param name="isNotAdministrator">True pokud z hlediska zabezpeceni nesmi vratit sirsi setinu atributu</param>
        /// <param name="onlyLastTestCampaign">True pokud se vrati jen posledni testovaci kampan</param>
        /// <returns>Seznam hlavicek</returns>
        public static IList<DataXmlHeader> CreateList(string path, bool isNotAdministrator, bool onlyLastTestCampaign)
        {
            // The folder is ensured before it is enumerated, so the searches below run against a
            // folder that exists.
            FileSystemHelper.EnsureDirectory(path, true);

            ITestSetNamingProvider teNaming = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository);

            IList<string> allXmlFiles = FileSystemHelper.GetFiles(path, SearchOption.AllDirectories, teNaming.TestSetFileNameGetFilesPattern);

            // A second, top-level-only search finds the files that must be excluded, because only
            // files in subfolders count as test sets here.
            IList<string> filesInFolder = FileSystemHelper.GetFiles(path, SearchOption.TopDirectoryOnly, teNaming.TestSetFileNameGetFilesPattern);

            IList<string> filesInSubFolders = new List<string>();

            foreach (string file in allXmlFiles)
            {
                // Paths from both searches are compared as exact strings; a file is kept only when
                // it does not also appear in the top-level result.
                if (!filesInFolder.Contains(file))
                {
                    filesInSubFolders.Add(file);
                }
            }

            // The list is sized to the candidate count; files that fail to load later make it
            // shorter.
            IList<DataXmlHeader> testSetUnloaded = new List<DataXmlHeader>(filesInSubFolders.Count);

            // With no candidates the empty list is returned at once, before the thread culture is
            // touched.
            if (filesInSubFolders.Count == 0)
            {
                return testSetUnloaded;
            }

            // Store culture for now.
            CultureInfo cultureInfoCurrent = Thread.CurrentThread.CurrentCulture;
            // Both cultures are saved so the finally block can restore the caller's settings even
            // if the loop throws.
            CultureInfo cultureInfoUICurrent = Thread.CurrentThread.CurrentUICulture;

            // Set real one.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            try
            {
                // Loop files.
                foreach (string fileName in filesInSubFolders)
                {
                    // Each file has its own try, so one unreadable or incomplete file is logged
                    // and skipped without stopping the others.
                    try
                    {
                        // FileShare.Read lets other readers keep the file open while its header is
                        // read.
                        using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            DataXmlHeader testSet = ReadHeader(fileStream, isNotAdministrator);
                            // The file path is set on the header after parsing, because ReadHeader
                            // only sees a stream.
                            testSet.FileName = fileName;
                            testSetUnloaded.Add(testSet);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Log and silently drop the file.
                        LogManager.ErrorFormat(ex, "Cannot load TestSet file: {0}", fileName);
                    }
                }
            }
            finally
            {
                // Restore.
                Thread.CurrentThread.CurrentCulture = cultureInfoCurrent;
                Thread.CurrentThread.CurrentUICulture = cultureInfoUICurrent;
            }

            // Filtering by campaign happens after all headers are loaded, since the newest
            // campaign is only known once every file has been read.
            if (onlyLastTestCampaign)
            {
                // Starting at zero means a header with a negative campaign id is always dropped,
                // even when no header has a positive one.
                long maximumValue = 0L;

                foreach (DataXmlHeader testSet in testSetUnloaded)
                {
                    if (maximumValue < testSet.TestCampaignContainerId)
                    {
                        maximumValue = testSet.TestCampaignContainerId;
                    }
                }

                // Going backwards lets RemoveAt run without shifting entries that are still to be
                // checked. Example: ids 3, 5, 5 give a maximum of 5, so only the entry with id 3
                // is removed.
                for (int index = testSetUnloaded.Count - 1; index >= 0; index--)
                {
                    if (testSetUnloaded[index].TestCampaignContainerId < maximumValue)
                    {
                        testSetUnloaded.RemoveAt(index);
                    }
                }
            }

            return testSetUnloaded;
        }

        /// <summary>
        /// Ziskam z XML souboru hlavicku.
        /// </summary>
        /// <param name="stream">Open file stream.</param>
        /// <param name="isNotAdministrator">True pokud z hlediska zabezpeceni nesmi vratit sirsi setinu atributu.</param>
        /// <returns>Node.</returns>
        public static DataXmlHeader ReadHeader(Stream stream, bool isNotAdministrator)
        {
            // Disposing the reader also disposes the stream it wraps under the default reader
            // settings, so callers should not reuse the stream afterwards.
            using (XmlReader reader = XmlReader.Create(stream))
            {
                DataXmlHeader result = new DataXmlHeader();
                DataXmlHeaderLoadedState loadedState = new DataXmlHeaderLoadedState();

                // Every element node is checked, so a document with any child element under
                // TestSet throws as well, not only one with a different root.
                while (reader.Read())
                {
                    XmlNodeType xmlNodeType = reader.NodeType;

                    if (xmlNodeType == XmlNodeType.Element)
                    {
                        // Only the TestSet element is expected.
                        if (reader.Name != "TestSet")
                        {
                            throw new InvalidDataException("Wrong Xml document structure.");
                        }

                        // Get attributes.
                        if (reader.HasAttributes)
                        {
                            // The mandatory check runs only when the element has attributes, so a
                            // bare TestSet element passes and its header is returned unfilled.
                            if (reader.MoveToFirstAttribute())
                            {
                                do
                                {
                                    // Handle value.
                                    HandleXmlAttribute(reader, ref result, ref loadedState);
                                }
                                while (reader.MoveToNextAttribute());

                                // Validate mandatory attributes.
                                if (!loadedState.Name
                                    || !loadedState.SchoolYear
                                    || !loadedState.StudentName
                                    || !loadedState.TestKey
                                    || !loadedState.Class
                                    || (isNotAdministrator
                                        && (!loadedState.DateEnded
                                            || !loadedState.DateStarted
                                            || !loadedState.DeliveryErrorState
                                            || !loadedState.DeliveryState
                                            || !loadedState.PcName)))
                                {
                                    throw new InvalidDataException("Incomplete Xml document.");
                                }
                            }
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Zpracuju atribut
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <param name="result">Hlavicka</param>
        /// <param name="loadedState">Stav nactenych atributu</param>
        public static void HandleXmlAttribute(XmlReader reader, ref DataXmlHeader result, ref DataXmlHeaderLoadedState loadedState)
        {
            // Each case copies the attribute's value and sets the matching flag that ReadHeader
            // checks afterwards; attributes with no case are ignored.
            switch (reader.Name)
            {
                case TestSetRegistration.TEST_KEY_ATTRIBUTE:
                    result.TestKey = reader.Value;
                    loadedState.TestKey = true;
                    break;
                case TestSetRegistration.STUDENT_NAME_ATTRIBUTE:
                    result.StudentName = reader.Value;
                    loadedState.StudentName = true;
                    break;
                case TestSetRegistration.TEST_NAME_ATTRIBUTE:
                    result.Name = reader.Value;
                    loadedState.Name = true;
                    break;
                case TestSetRegistration.CLASS_ATTRIBUTE:
                    result.Class = reader.Value;
                    loadedState.Class = true;
                    break;
                case TestSetRegistration.SCHOOL_YEAR_ATTRIBUTE:
                    result.SchoolYear = reader.Value;
                    loadedState.SchoolYear = true;
                    break;
                case TestSetRegistration.DATE_STARTED_ATTRIBUTE:
                    // DateTime.Parse follows the current thread culture, which CreateList sets to
                    // invariant while it reads; a value that fails to parse throws and drops the
                    // whole file.
                    result.DateStarted = DateTime.Parse(reader.Value);
                    loadedState.DateStarted = true;
                    break;
                case TestSetRegistration.DATE_ENDED_ATTRIBUTE:
                    result.DateEnded = DateTime.Parse(reader.Value);
                    loadedState.DateEnded = true;
                    break;
                case TestSetRegistration.DELIVERY_STATE_ATTRIBUTE:
                    // Enum.Parse is case-sensitive here and accepts either a member name or a
                    // numeric string; anything else throws.
                    result.DeliveryState = (TestSetDeliveryState)Enum.Parse(typeof(TestSetDeliveryState), reader.Value);
                    loadedState.DeliveryState = true;
                    break;
                case TestSetRegistration.DELIVERY_ERROR_STATE_ATTRIBUTE:
                    result.DeliveryErrorState = reader.Value;
                    loadedState.DeliveryErrorState = true;
                    break;
                case "PcName":
                    result.PcName = reader.Value;
                    loadedState.PcName = true;
                    break;
                case TestSetRegistration.TEST_CAMPAIGN_CONTAINER_ID_ARTIBUTE:
                    // A non-numeric or out-of-range value throws, which drops the file in
                    // CreateList.
                    result.TestCampaignContainerId = Int64.Parse(reader.Value);
                    loadedState.TestCampaignContainerId = true;
                    break;
                default:
                    // Unknown attribute ?!
                    break;
            }
        }

        /// <summary>
        /// Reset TestSet.
        /// </summary>
        /// <param name="xmlFile">source path.</param>
        /// <param name="approvalState">after approval state.</param>
        /// <param name="errorState">error state.</param>
        /// <param name="format">serialization format.</param>
        public static void ResetTestSet(string xmlFile, TestSetDeliveryState approvalState, string errorState, ReflectionSerializationFormat format)
        {
            // Any failure while reading, deserializing or writing is logged rather than rethrown,
            // so the caller gets no signal that the reset failed.
            try
            {
                // Serialize.
                ISerializer<TestSet> serializer = new ReflectionSerializer<TestSet>(format, true);

                // Load.
                String xml = File.ReadAllText(xmlFile);
                // The file is read and then deserialized in the chosen format; the null second
                // argument is passed through as it stands.
                TestSet testSet = serializer.Deserialize(xml, null);

                // Change campaign state.
                testSet.DeliveryState = approvalState;
                testSet.DeliveryErrorState = errorState;

                // Write the file back.
                String xmlTestSet = serializer.Serialize(testSet);
                // The serialized text replaces the file's whole content in place.
                File.WriteAllText(xmlFile, xmlTestSet);
            }
            catch (Exception ex)
            {
                // Log and silently drop the file.
                LogManager.ErrorFormat(ex, "Cannot repair TestSet file: {0}", xmlFile);
            }
        }
    }
}
