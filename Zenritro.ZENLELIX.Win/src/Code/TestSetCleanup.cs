using System;
using System.IO;
using System.Text;
using System.Xml;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Business.Helpers;
using System.Globalization;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Cleanup intermediate test data.
    /// </summary>
    class TestSetCleanup
    {
        /// <summary>
        /// Highest reserved identifier.
        /// </summary>
        private const long RESERVED_ID_MAX = 32660L;

        /// <summary>
        /// Degenerated identifier.
        /// </summary>
        private const long DEGENERATED_ID = 13L;

        /// <summary>
        /// Student name shown before the student logs in.
        /// </summary>
        private const string STUDENT_NAME_PLACEHOLDER = "(jméno se zobrazí až po přihlášení žáka)";

        /// <summary>
        /// Empty value.
        /// </summary>
        public const string EMPTY_VALUE = "- -";

        /// <summary>
        /// Test set file mask.
        /// </summary>
        private const string TEST_SET_FILE_MASK = "TestSet_*.xml";

        /// <summary>
        /// Degenerated ID or names.
        /// </summary>
        private static readonly long[] DEGENERATED_IDENTIFIERS = new long[] { DEGENERATED_ID, RESERVED_ID_MAX };

        /// <summary>
        /// Run.
        /// </summary>
        public static void Run()
        {
            try
            {

                ITestSetNamingProvider teNaming = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository);

                RunInternal(teNaming.RepositoryPath);
                RunInternal(teNaming.DeliveryPath);
            }
            catch (Exception)
            {  }
        }

        /// <summary>
        /// RunInternal.
        /// </summary>
        private static void RunInternal(string testSetPath)
        {
            foreach (string testSetFolder in Directory.GetDirectories(testSetPath, "*.*", SearchOption.AllDirectories))
            {
                int lastIndexSeparator = testSetFolder.LastIndexOf(Path.DirectorySeparatorChar);
                string folderName = (lastIndexSeparator != -1) ? testSetFolder.Substring(lastIndexSeparator + 1) : testSetFolder;
                long folderLongValue;

                if (long.TryParse(folderName, out folderLongValue))
                {
                    if ((folderLongValue < RESERVED_ID_MAX) && (!MiniLinq.Contains(DEGENERATED_IDENTIFIERS, folderLongValue)))
                    {
                        DeleteFolderContent(testSetFolder, "*.*");
                        try
                        {
                            Directory.Delete(testSetFolder);
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// The degenerated campaign.
        /// </summary>
        public static void DegeneratedCampaign()
        {
            ITestSetNamingProvider teNaming = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository);

            DegeneratedCampaignFolder(teNaming.RepositoryPath, "TestSet_*.xml");
            DegeneratedCampaignFolder(teNaming.DeliveryPath, "*.xml");
        }

        /// <summary>
        /// Fix all records of the given file mask in the reserved folder to the expected model version.
        /// </summary>
        private static void DegeneratedCampaignFolder(string testSetPath, string fileMask)
        {
            // Get path to reserved folder.
            string testSetDegeneratedPath = Path.Combine(testSetPath, RESERVED_ID_MAX.ToString(CultureInfo.InvariantCulture));

            // Do not bother if does not exist.
            if (!Directory.Exists(testSetDegeneratedPath))
            {
                return;
            }

            // Collect all XML master records from the directory.
            string[] testSets = Directory.GetFileSystemEntries(testSetDegeneratedPath, fileMask);

            // Loop all records.
            foreach (string file in testSets)
            {
                try
                {
                    DegeneratedCampaign(file, TestSet.ExpectedModelVersion.ToString());
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Fix XML suffixes!
        /// </summary>
        public static void DegeneratedCampaign(string xmlFile, string xmlVersion)
        {
            // Load document.
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            try
            {
                // Read whole file.
                using (FileStream fileStream = new FileStream(xmlFile, FileMode.Open, FileAccess.Read))
                {
                    // Load Xml.
                    document.Load(fileStream);

                    // Modify and check.
                    if (!DegeneratedCampaign(document, xmlVersion))
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }

            // Temporary file next to the original.
            string xmlFileFolder = Path.GetDirectoryName(xmlFile);
            string tempFile = Path.Combine(xmlFileFolder, Guid.NewGuid().ToString());

            // Write.
            try
            {
                // Write document.
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    Indent = false,
                    NewLineHandling = NewLineHandling.None,
                    Encoding = new UTF8Encoding(false),
                };
                using (FileStream fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                {
                    using (XmlWriter writer = XmlWriter.Create(fileStream, settings))
                    {
                        document.Save(writer);
                    }
                }
            }
            catch (Exception)
            {
                // Drop temporary file, the original stays.
                File.Delete(tempFile);
                return;
            }

            // Replace original file with fixed one.
            File.Delete(xmlFile);
            File.Move(tempFile, xmlFile);
        }

        /// <summary>
        /// Delete folder content.
        /// </summary>
        private static void DeleteFolderContent(string folderContent, string searchPattern)
        {
            string[] itemsToDelete = Directory.GetFileSystemEntries(folderContent, searchPattern);

            foreach (string item in itemsToDelete)
            {
                try
                {
                    File.Delete(item);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Initialize Degenerated Campaign.
        /// </summary>
        /// <param name="xmlDocument">source document.</param>
        /// <param name="version">desired version.</param>
        /// <returns>true if needs to be saved.</returns>
        private static bool DegeneratedCampaign(XmlDocument xmlDocument, string version)
        {
            // Holder.
            XmlNode testSetNode = xmlDocument.DocumentElement;

            // Abort at first sign of trouble.
            if ((testSetNode == null)
                || (testSetNode.Attributes[TestSetRegistration.VERSION_ATTRIBUTE] == null)
                || (testSetNode.Attributes[TestSetRegistration.VERSION_ATTRIBUTE].InnerText == version))
            {
                return false;
            }

            // Update.
            testSetNode.Attributes[TestSetRegistration.VERSION_ATTRIBUTE].InnerText = version;
            if (!string.IsNullOrEmpty(testSetNode.Attributes[TestSet.ATTRIBUTE_TEST_NAME].InnerText))
            {
                string[] expressions = new string[] { "\n", "\n", ";" };
                foreach (string expression in expressions)
                {
                    testSetNode.Attributes[TestSet.ATTRIBUTE_TEST_NAME].InnerText
                        = System.Text.RegularExpressions.Regex.Replace(testSetNode.Attributes[TestSet.ATTRIBUTE_TEST_NAME].InnerText, expression, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            return true;
        }
    }
}
