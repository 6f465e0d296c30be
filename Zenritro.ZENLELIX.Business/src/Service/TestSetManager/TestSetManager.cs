/*
 * Stores and finds test campaigns and test sets as files, under a repository location and a
 * delivery location. Two naming providers turn campaign ids and test keys into folder and file
 * paths. Campaign info files are read and updated line by line with six attribute patterns instead
 * of an XML parser, so they must keep one attribute per line. Test sets are written and read
 * through ReflectionSerializer, with encryption where a method turns it on. Repository scans treat
 * every numerically named subfolder, at any depth, as a campaign id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.ModelCP2;
using System.Xml;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using System.Globalization;
using System.Text;
using Zenritro.ZENLELIX.Win.Code.TestLoader;

namespace Zenritro.ZENLELIX.Business.Service.TestSetManager
{
	/// <summary>
	/// Implementation of ITestSetManager. Client of this class may use it for interacting with TestSetManager.  
	/// </summary>
	/// <remarks>
	///  Expected Usage:
	///  ITestSetManager tsm = TestSetManagerFactory.Factory().CreateTestSetManager();
	///  TestCampaignContainerInfo tcci = tsm.GetTestCampaignContainerInfoFromRepository(0);
	/// </remarks>
	internal class TestSetManager : ITestSetManager
	{
		/// <summary>
		/// Both providers are created once per instance. Every repository path, whether a campaign
		/// folder, an info file or a test set file, comes from _repositoryNamer; only
		/// SaveTestSetToDelivery uses _deliveryNamer.
		/// </summary>
		private readonly ITestSetNamingProvider _repositoryNamer = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository);
		private readonly ITestSetNamingProvider _deliveryNamer = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Delivery);

		/// <summary>
		/// Each pattern finds an attribute written as Name="value", with optional tabs before the
		/// name and around the equals sign, and captures the quoted text in group 1. The patterns
		/// are unanchored, so they match anywhere in a line. Only the Name pattern accepts an empty
		/// value.
		/// </summary>
		private readonly Regex regex1 = new Regex("\t*Id\t*=\t*\"([^\"]+)\"");
		private readonly Regex regex2 = new Regex("\t*Name\t*=\t*\"([^\"]*)\"");
		private readonly Regex regex3 = new Regex("\t*Type\t*=\t*\"([^\"]+)\"");

		/// <summary>
		/// The date patterns are read back with invariant-culture parsing, which matches the
		/// invariant-culture formatting used when the file is written.
		/// </summary>
		private readonly Regex regex4 = new Regex("\t*DateGenerated\t*=\t*\"([^\"]+)\"");
		private readonly Regex regex5 = new Regex("\t*DateImported\t*=\t*\"([^\"]+)\"");
		private readonly Regex regex6 = new Regex("\t*DateModified\t*=\t*\"([^\"]+)\"");

		/// <returns>List of summary information about all test campaigns. Any not scanned in will have lastModified = Null.</returns>
		public List<TestCampaignContainerInfo> GetTestCampaignContainersInRepository()
		{
			List<TestCampaignContainerInfo> allCampaigns = new List<TestCampaignContainerInfo>();
			// The search is recursive, so nested folders are visited too. Only the last path
			// segment is used as the candidate id; for example, ".../42" gives "42".
			string[] allTestCampaignDirs = Directory.GetDirectories(_repositoryNamer.RepositoryPath, "*", SearchOption.AllDirectories);
			foreach (string dir in allTestCampaignDirs)
			{
				int slashIdx = dir.LastIndexOf(Path.DirectorySeparatorChar);
				var n = (slashIdx != -1 ? dir.Substring(slashIdx + 1) : dir);

				// Folders with non-numeric names, and folders without an info file, give null and
				// are left out of the list.
				TestCampaignContainerInfo tcci = this.GetTestCampaignContainerInfoFromRepository(n);
				if (tcci != null)
				{
					allCampaigns.Add(tcci);
				}
			}
			return allCampaigns;
		}


		/// <summary>
		/// Loads the tc info.
		/// </summary>
		/// <param name="testCampaignContainerId">The test campaign container id.</param>
		/// <returns>Summary Information about the testCampaign. Null if not already on repository.</returns>
		/// <remarks>Does not check for drive running on.</remarks>
		public TestCampaignContainerInfo GetTestCampaignContainerInfoFromRepository(long testCampaignContainerId)
		{
			string fileName = _repositoryNamer.GetTestCampaignInfoPath(testCampaignContainerId);
			return GetTestCampaignContainerInfoFromArbitraryFile(fileName);
		}

		/// <summary>
		/// Turns a folder name into an id. A name that is not a valid long, such as "archive" or a
		/// number beyond the range of long, returns null without touching the disk.
		/// </summary>
		public TestCampaignContainerInfo GetTestCampaignContainerInfoFromRepository(string subDirName)
		{
			long tcid;
			if(long.TryParse(subDirName, out tcid))
			{
				return GetTestCampaignContainerInfoFromRepository(tcid);
			}
			else
			{
				return null;
			}
		}

		public TestCampaignContainerInfo GetTestCampaignContainerInfoFromArbitraryFile(string path)
		{
			// A missing file gives null. An existing file with no matching lines gives an object
			// that holds only default values.
			if(!File.Exists(path)) return null;
			
			TestCampaignContainerInfo tcci = new TestCampaignContainerInfo();
			using (StreamReader sr = new StreamReader(path))
			{
				String line;
				// Every line is tested against all six patterns, so one line holding several
				// attributes sets several fields, and a later matching line overwrites an earlier
				// value.
				while ((line = sr.ReadLine()) != null)
				{
					var m = regex1.Match(line);
					if (m.Success)
					{
						// long.Parse throws on a captured value that is not a number; the
						// exception leaves this method after the reader is disposed.
						tcci.TestCampaignContainerId = long.Parse(m.Groups[1].Value);
					}

					m = regex2.Match(line);
					if (m.Success)
					{
						tcci.TestCampaignContainerName = m.Groups[1].Value;
					}

					m = regex3.Match(line);
					if (m.Success)
					{
						// Type names that are not defined in TestCampaignContainerType are read
						// back as null instead of throwing.
						if (!Enum.IsDefined(typeof(TestCampaignContainerType), m.Groups[1].Value))
						{
							tcci.TestCampaignContainerType = null;
						}
						else
						{
							tcci.TestCampaignContainerType = (TestCampaignContainerType)Enum.Parse(typeof(TestCampaignContainerType), m.Groups[1].Value);
						}
					}

					m = regex4.Match(line);
					if (m.Success)
					{
						DateTime d;
						// A date that fails invariant-culture parsing becomes null rather than an
						// error.
						tcci.Generated = (DateTime.TryParse(m.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) ? (DateTime?)d : null;
					}

					m = regex5.Match(line);
					if (m.Success)
					{
						DateTime d;
						tcci.Imported = (DateTime.TryParse(m.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) ? (DateTime?)d : null;
					}

					m = regex6.Match(line);
					if (m.Success)
					{
						DateTime d;
						tcci.LastModified = (DateTime.TryParse(m.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) ? (DateTime?)d : null;
					}
				}
			}
			return tcci;
		}

		public void CreateOrUpdateTestCampaignContainerInfoInRepository(TestCampaignContainerInfo testCampaignContainerInfo)
		{
			// The campaign folder has to exist before the info file is written, because writing a
			// file into a missing directory fails.
			string dirName = _repositoryNamer.GetTestCampaignPath(testCampaignContainerInfo.TestCampaignContainerId);
			if (!Directory.Exists(dirName))
			{
				Directory.CreateDirectory(dirName);
			}

			string fileName = _repositoryNamer.GetTestCampaignInfoPath(testCampaignContainerInfo.TestCampaignContainerId);
			this.CreateOrUpdateTestCampaignContainerInfoIntoArbitraryFile(testCampaignContainerInfo, fileName);
		}

		public void CreateOrUpdateTestCampaignContainerInfoIntoArbitraryFile(TestCampaignContainerInfo testCampaignContainerInfo, string infoFilePath)
		{
			// Null values are written as ProxyUtilities.DBNull. Other values use the invariant
			// culture, so the reader can parse them on any machine regardless of regional
			// settings. Invariant DateTime text keeps only whole seconds, so sub-second precision
			// is lost when the value is saved and read back.
			Func<DateTime?, string> toStringInvariantDate = x => x == null ? ProxyUtilities.DBNull : x.Value.ToString(CultureInfo.InvariantCulture);
			Func<TestCampaignContainerType?, string> toStringInvariantEnum = x => x == null ? ProxyUtilities.DBNull : x.Value.ToString(CultureInfo.InvariantCulture);

			// The caller's object is changed here, before either branch runs, so the stored
			// DateModified and the object's LastModified both hold the time of this save.
			testCampaignContainerInfo.LastModified = DateTime.Now;

			// A new file gets the container tag on its own line, followed by one attribute per
			// line. This is the layout that the line-based reader and the update branch below
			// depend on.
			if (!File.Exists(infoFilePath))
			{
                var str = new StringBuilder();
                str.AppendFormat("<"+TestSet.TestSetXmlHeader.TAG_TestCampaignContainerInfo+" ");
                str.AppendLine();
                str.AppendFormat("{0}=\"{1}\"",TestSet.TestSetXmlHeader.ATTR_TestCampaignContainerId, testCampaignContainerInfo.TestCampaignContainerId);
                str.AppendLine();
                str.AppendFormat("{0}=\"{1}\"",TestSet.TestSetXmlHeader.ATTR_TestCampaignContainerName, testCampaignContainerInfo.TestCampaignContainerName);
                str.AppendLine();
                str.AppendFormat("{0}=\"{1}\"",TestSet.TestSetXmlHeader.ATTR_TestCampaignContainerType, toStringInvariantEnum(testCampaignContainerInfo.TestCampaignContainerType));
                str.AppendLine();
                str.AppendFormat("{0}=\"{1}\"",TestSet.TestSetXmlHeader.ATTR_DateGenerated, toStringInvariantDate(testCampaignContainerInfo.Generated));
                str.AppendLine();
                str.AppendFormat("{0}=\"{1}\"",TestSet.TestSetXmlHeader.ATTR_DateImported, toStringInvariantDate(testCampaignContainerInfo.Imported));
                str.AppendLine();
                str.AppendFormat("{0}=\"{1}\"",TestSet.TestSetXmlHeader.ATTR_DateModified, toStringInvariantDate(testCampaignContainerInfo.LastModified));
                str.AppendLine();
                File.WriteAllText(infoFilePath, str.ToString());
			}
			else
			{
				//read in, replace lines, write out.
				List<String> newLines = new List<String>();
				// Existing lines are patched in place, so any other content in the file is kept
				// unchanged.
				String[] orig = File.ReadAllLines(infoFilePath);
				foreach (var line in orig)
				{
					string newLine;
					// Only the first pattern in this order that matches rewrites a line, so a line
					// holding two attributes has just one of them updated. The replacement covers
					// the whole matched text, including any leading tabs, which are dropped. The
					// attribute name is written from TestSet.TestSetXmlHeader.
					if (regex1.IsMatch(line))
					{
						newLine = regex1.Replace(line, string.Format("{0}=\"{1}\"", TestSet.TestSetXmlHeader.ATTR_TestCampaignContainerId, testCampaignContainerInfo.TestCampaignContainerId));
					}
					else if (regex2.IsMatch(line))
					{
						newLine = regex2.Replace(line, string.Format("{0}=\"{1}\"", TestSet.TestSetXmlHeader.ATTR_TestCampaignContainerName, testCampaignContainerInfo.TestCampaignContainerName));
					}
					else if (regex3.IsMatch(line))
					{
						newLine = regex3.Replace(line, string.Format("{0}=\"{1}\"", TestSet.TestSetXmlHeader.ATTR_TestCampaignContainerType, toStringInvariantEnum(testCampaignContainerInfo.TestCampaignContainerType)));
					}
					else if (regex4.IsMatch(line))
					{
						newLine = regex4.Replace(line, string.Format("{0}=\"{1}\"", TestSet.TestSetXmlHeader.ATTR_DateGenerated, toStringInvariantDate(testCampaignContainerInfo.Generated)));
					}
					else if (regex5.IsMatch(line))
					{
						newLine = regex5.Replace(line, string.Format("{0}=\"{1}\"", TestSet.TestSetXmlHeader.ATTR_DateImported,  toStringInvariantDate(testCampaignContainerInfo.Imported)));
					}
					else if (regex6.IsMatch(line))
					{
						newLine = regex6.Replace(line, string.Format("{0}=\"{1}\"", TestSet.TestSetXmlHeader.ATTR_DateModified, toStringInvariantDate(testCampaignContainerInfo.LastModified)));
					}
					else
					{
						newLine = line;
					}

					newLines.Add(newLine);
				}
				File.WriteAllLines(infoFilePath, newLines.ToArray(), Encoding.UTF8);
			}
		}

		/// <summary>
		/// Repository test sets are always decrypted, using a key built from both the test key and
		/// the student key. Any failure, such as a missing file, a wrong key or malformed content,
		/// returns null instead of throwing.
		/// </summary>
		public TestSet LoadTestSetFromRepository(TestSetIdentifier testSetId, string studentKey)
		{
			string fileName = _repositoryNamer.GetTestSetPath(testSetId);
			try
			{
				string xmlToDeserialize = File.ReadAllText(fileName);
				ISerializer<TestSet> serializer = new ReflectionSerializer<TestSet>(ReflectionSerializationFormat.TestSet, true);
                TestSet obj = serializer.Deserialize(xmlToDeserialize, TestManager.GetCryptKey(testSetId.TestKey, studentKey));
				return obj;
			}
			catch (Exception)
			{
				return null;
			}
		}


		public List<TestSetIdentifier> GetTestSetsFromCampaign(long testCampaignContainerId)
		{
			List<TestSetIdentifier> testSetIds = new List<TestSetIdentifier>();

			string campaignDir = _repositoryNamer.GetTestCampaignPath(testCampaignContainerId);
			// Directory.GetFiles throws if the campaign folder does not exist, so an unknown id
			// raises an exception rather than returning an empty list. The naming provider
			// recovers each test key from its file name.
			string[] testSetNames = Directory.GetFiles(campaignDir, _repositoryNamer.TestSetFileNameGetFilesPattern);
			foreach (string name in testSetNames)
			{
				string testKey = _repositoryNamer.GetTestKeyFromFileName(name);
				testSetIds.Add(new TestSetIdentifier { TestCampaignContainerId = testCampaignContainerId, TestKey = testKey });
			}
			return testSetIds;
		}


		/// <param name="rootPath">Root Test Repository Directory</param>
		public void SaveTestSetToSpecificDirectory(string rootPath,TestSet testSet, bool useEncryption)
		{
			ISerializer<TestSet> serializer = new ReflectionSerializer<TestSet>(ReflectionSerializationFormat.TestSet,useEncryption);
			string strToSerialize = serializer.Serialize(testSet);


			// The file is placed directly under rootPath, using the naming provider's file name
			// for the test key rather than a campaign subfolder. Any existing file is overwritten.
			string fileName = Path.Combine(rootPath, _repositoryNamer.GetTestSetFileName(testSet.TestKey));
			FileSystemHelper.EnsureFileDirectory(fileName, true);
			File.WriteAllText(fileName, strToSerialize);
		}

		public string SaveTestSetToDelivery(TestSet testSet)
		{
			// The delivery campaign folder is created before the naming provider is asked for the
			// file path.
			string dirName = _deliveryNamer.GetTestCampaignPath(testSet.TestCampaignContainerId);
			if (!Directory.Exists(dirName))
			{
				Directory.CreateDirectory(dirName);
			}

			string fileName = _deliveryNamer.GetUniqueTestSetPath(new TestSetIdentifier() { TestCampaignContainerId = testSet.TestCampaignContainerId, TestKey = testSet.TestKey } );

			// Serialize / encrypt and write

			ISerializer<TestSet> serializer = new ReflectionSerializer<TestSet>(ReflectionSerializationFormat.Test, true);
			// Delivery copies are always encrypted and use the Test format, while
			// SaveTestSetToSpecificDirectory uses the TestSet format and lets the caller choose
			// encryption. The path written is returned to the caller.
			string strToSerialize = serializer.Serialize(testSet);
			File.WriteAllText(fileName, strToSerialize);
			return fileName;
		}

		/// <summary>
		/// Loads the ts header.
		/// </summary>
		/// <param name="testSetId">The test set id.</param>
		/// <returns>Null if not available on repository at this moment.</returns>
		/// <remarks>Does not check for drive running on.</remarks>
		public TestSet.TestSetXmlHeader LoadTestSetHeaderFromRepository(TestSetIdentifier testSetId)
		{

			// The header is read from the same repository path that LoadTestSetFromRepository
			// uses.
			string fileName = _repositoryNamer.GetTestSetPath(testSetId);
			return TestSet.TestSetXmlHeader.LoadFromFile(fileName);
		}


		public List<TestSetIdentifier> FindTestSetsInRepository(string testKey)
		{
			List<TestSetIdentifier> tsIds = new List<TestSetIdentifier>();
			// The key is upper-cased before paths and identifiers are built, so the returned
			// identifiers carry the upper-case form. A null key throws here.
			testKey = testKey.ToUpper();
			string[] allTestCampaignDirs = Directory.GetDirectories(_repositoryNamer.RepositoryPath, "*", SearchOption.AllDirectories);
			foreach (string dir in allTestCampaignDirs)
			{
				int slashIdx = dir.LastIndexOf(Path.DirectorySeparatorChar);
				var n = (slashIdx != -1 ? dir.Substring(slashIdx + 1) : dir);

				long tcid;
				// Only numerically named folders are treated as campaigns, and the number becomes
				// the campaign id.
				if (long.TryParse(n, out tcid))
				{
					var ts = new TestSetIdentifier { TestCampaignContainerId = tcid, TestKey = testKey };

					_repositoryNamer.GetTestCampaignPath(tcid);

					string posFullTestSetPath = _repositoryNamer.GetTestSetPath(ts);
					// The checks short-circuit, so File.Exists is reached only when both the key
					// and the built path pass validation.
					if (FileSystemHelper.IsFileNameValid(testKey) && FileSystemHelper.IsPathValid(posFullTestSetPath) && File.Exists(posFullTestSetPath))
					{
						try
						{
							// Safety catch if invalid xml present. 
							XmlDocument doc = new XmlDocument();
							// Setting XmlResolver to null stops the load from fetching external
							// resources referenced by the file. The document is parsed only to
							// confirm that it is well-formed XML, and is then discarded.
							doc.XmlResolver = null;
							doc.Load(posFullTestSetPath);
							tsIds.Add(ts);
						}
						catch (Exception exc)
						{
							// A file that cannot be loaded is logged and skipped, so one bad test
							// set does not stop the search.
							LogManager.Error("Invalid test set present, ignoring", exc);
						}
					}
				}
			}
			return tsIds;
		}

		/// <summary>
		/// Inside this class, the name Func resolves to this nested delegate rather than
		/// System.Func, so the two lambdas in
		/// CreateOrUpdateTestCampaignContainerInfoIntoArbitraryFile have this type.
		/// </summary>
		public delegate TResult Func<T, TResult>(T arg);
	}
}
