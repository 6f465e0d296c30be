/*
 * Serializes a batch of test sets to XML for a client and saves batch XML back to disk, one file
 * per test set. ToString2Client builds a root element carrying id and name attributes and a
 * TestSets element filled by each test set's own XML, using the static Bind helpers. Save parses a
 * batch XML string, ensures the repository folder exists and marks it hidden and system, then
 * writes each TestSet node to the path TestSet.GetFilePath gives for its testId. Paths that
 * resolve outside the repository raise InvalidDataException, but files already written stay on
 * disk.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;
using System.Xml;
using Ionic.Zip;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using NLog;
using File = System.IO.File;
using FileMode = System.IO.FileMode;
using FileStream = System.IO.FileStream;
using StreamReader = System.IO.StreamReader;
using StreamWriter = System.IO.StreamWriter;
using StringReader = System.IO.StringReader;
using ZipFile = Ionic.Zip.ZipFile;
using System.Xml.Serialization;
using System.IO;
using Zenritro.ZENLELIX.Business.BL;

namespace Zenritro.ZENLELIX.Business.Model
{
    [Serializable]
    [XmlInclude(typeof(Test))]
    public class Batch
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<TestSet> TestSets { get; set; }

        public Batch()
        {
            TestSets = new List<TestSet>();
        }

        public String ToString2Client()
        {
            XmlDocument xml = new XmlDocument();
            // The root element name is the full runtime type name, namespace included, so a
            // subclass produces a different root name.
            XmlNode root = xml.AppendChild(xml.CreateElement(this.GetType().ToString()));
            BindXMLAttribute(xml, root, "id", Id);
            BindXMLAttribute(xml, root, "name", Name);
            XmlNode xmlTestSets = BindXMLElement(xml, root, "TestSets");
            XmlElement element;
            foreach (TestSet testset in TestSets)
            {
                element = testset.ToXmlElement2Client(xml);
                xmlTestSets.AppendChild(element);
            }

            return xml.InnerXml;
        }
       

        internal static void BindXMLAttribute(XmlDocument xmlDocument, XmlNode xmlNode, string name, object value)
        {
            XmlAttribute xmlAttribute = xmlDocument.CreateAttribute(name);
            // A null value still adds the attribute, with an empty value.
            if (value != null) { xmlAttribute.Value = value.ToString(); }
            xmlNode.Attributes.Append(xmlAttribute);
        }

        internal static XmlNode BindXMLElement(XmlDocument xmlDocument, XmlNode xmlNode, string name, object value = null)
        {
            XmlElement xmlElement = xmlDocument.CreateElement(name);
            if (value != null)
            {
                // InnerXml parses the value as markup, so text containing an unescaped "<" or "&"
                // throws instead of being stored as text.
                xmlElement.InnerXml = value.ToString();
            }

            XmlNode xmlnode21 = xmlNode.AppendChild(xmlElement);
            return xmlnode21;
        }

        internal static XmlNode BindCDataElement(XmlDocument xmlDocument, XmlNode xmlNode, object value)
        {
            XmlNode xmlnode2 = null;
            // For null nothing is appended and null is returned, so callers must check the result.
            if (value != null)
            {                
                XmlCDataSection xmlCDataSection = xmlDocument.CreateCDataSection(value.ToString());
                xmlnode2 = xmlNode.AppendChild(xmlCDataSection);
            }
            return xmlnode2;
        }

        public static int Save(string batchValue)
        {
            string batchRepositoryPath = AppContext.Current.RepositoryPath;
            if (!Directory.Exists(batchRepositoryPath))
            {
                Directory.CreateDirectory(batchRepositoryPath);
            }
            DirectoryInfo repositoryDirInfo = new DirectoryInfo(batchRepositoryPath);
            // hide folder
            repositoryDirInfo.Attributes = repositoryDirInfo.Attributes | FileAttributes.Hidden | FileAttributes.System;

            XmlDocument batchDocument = new XmlDocument();
            batchDocument.LoadXml(batchValue);
            // The relative XPath only matches TestSet elements directly inside a TestSets child of
            // the root element.
            XmlNodeList testSetNodeList = batchDocument.DocumentElement.SelectNodes("TestSets/TestSet");
            foreach (XmlElement testSetNode in testSetNodeList)
            {
                var xmlFragment = testSetNode.OuterXml;
                // A TestSet without a testId attribute fails here with a NullReferenceException.
                var testsetPath = TestSet.GetFilePath(batchRepositoryPath, testSetNode.Attributes["testId"].Value);
                // The check runs before the writer opens, so no file is created outside the
                // repository.
                if (!IsInsideFolder(batchRepositoryPath, testsetPath))
                {
                    throw new InvalidDataException("Invalid test set id: " + testSetNode.Attributes["testId"].Value);
                }
                // Passing false overwrites any existing file for this test set.
                var testsetWriter = new StreamWriter(testsetPath, false, System.Text.Encoding.UTF8);
                using (testsetWriter)
                {
                    testsetWriter.WriteLine(xmlFragment);
                }
            }

            // Zero when the batch contains no test sets.
            return testSetNodeList.Count;
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            // The trailing separator stops a sibling folder from matching by prefix: for the
            // folder C:\Repo, the path C:\Repo2\a.xml would otherwise pass.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // Comparison ignores case, matching case-insensitive file systems.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }

}
