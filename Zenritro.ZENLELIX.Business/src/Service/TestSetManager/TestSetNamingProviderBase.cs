/*
 * Builds file system paths for test campaigns and test sets. The base class combines a campaign
 * folder with file names produced from format strings in Strings, and each subclass picks the root
 * folder, the repository path or the delivery path from AppContext.Current. The delivery provider
 * can pick a free path by adding copy numbers to the file name, while the repository provider
 * throws NotSupportedException for copy naming. GetTestKeyFromFileName works the other way,
 * recovering the key from a file name through TestSetFileNameRegex.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Zenritro.ZENLELIX.Business.Service.TestSetManager
{
    internal abstract class TestSetNamingProviderBase : ITestSetNamingProvider
    {
        /// <summary>
        /// The root depends on the subclass, because GetTestCampaignPath is abstract.
        /// </summary>
        public string GetTestCampaignInfoPath(long testCampaignContainerId)
        {
            string testCampaignPath = GetTestCampaignPath(testCampaignContainerId);
            return Path.Combine(testCampaignPath, Strings.TestCampaignInfoFileName);
        }

        /// <summary>
        /// Only DirectorySeparatorChar is stripped, not the alternate separator. The match must
        /// have exactly three groups (the whole match plus two captures), and the second capture is
        /// returned; anything else throws InvalidOperationException.
        /// </summary>
        public string GetTestKeyFromFileName(string fileName)
        {
            int lastIndexOfSeparator = fileName.LastIndexOf(Path.DirectorySeparatorChar);
            var strippedFileName = lastIndexOfSeparator != -1 ? fileName.Substring(lastIndexOfSeparator + 1) : fileName;
            var match = TestSetFileNameRegex.Match(strippedFileName);
            if (match.Success && match.Groups.Count == 3)
            {
                return match.Groups[2].Value;
            }
            throw new InvalidOperationException();
        }

        #region Properties

        /// <summary>
        /// Virtual, so a subclass can supply another root; by default it reads the shared
        /// application context on every access.
        /// </summary>
        public virtual string RepositoryPath
        {
            get { return AppContext.Current.RepositoryPath; }
        }

        public virtual string DeliveryPath
        {
            get { return AppContext.Current.DeliveryPath; }
        }

        #endregion Properties

        #region Paths and Patterns

        public virtual string GetTestSetFileName(string testKey)
        {
            return String.Format(Strings.TestSetFileNameFormat, testKey);
        }

        public virtual string GetTestSetPath(TestSetIdentifier testSetIdentifier)
        {
            // Get TestCampaign path
            string testCampaignPath = GetTestCampaignPath(testSetIdentifier.TestCampaignContainerId);

            // Get TestSet path
            string testSetFileName = GetTestSetFileName(testSetIdentifier.TestKey);
            return Path.Combine(testCampaignPath, testSetFileName);
        }

        public virtual string TestSetFileNameGetFilesPattern
        {
            get { return Strings.TestSetFileNameGetFilesPattern; }
        }

        public virtual Regex TestSetFileNameRegex
        {
            // A new Regex is built on each access, with case-insensitive matching.
            get { return new Regex(Strings.TestSetFileNameRegex, RegexOptions.IgnoreCase); }
        }

        public virtual Regex CampaignInfoFileNameRegex
        {
            get { return new Regex(Strings.TestCampaignInfoFileNameRegex, RegexOptions.IgnoreCase); }
        }

        #endregion Paths and Patterns

        #region ITestSetNamingProvider Members

        public abstract string GetTestCampaignPath(long testCampaignContainerId);

        public abstract string GetUniqueTestSetPath(TestSetIdentifier testSetIdentifier);

        public abstract string GetTestSetFileName(string testKey, int copyNumber);

        #endregion ITestSetNamingProvider Members
    }

    /// <summary>
    /// Repository naming: campaigns sit under RepositoryPath, and copy-numbered names are not
    /// supported.
    /// </summary>
    internal class TestSetNamingProviderForRepository : TestSetNamingProviderBase, ITestSetNamingProvider
    {
        public override string GetUniqueTestSetPath(TestSetIdentifier testSetIdentifier)
        {
            throw new NotSupportedException();
        }

        public override string GetTestSetFileName(string testKey, int copyNumber)
        {
            throw new NotSupportedException();
        }

        public override string GetTestCampaignPath(long testCampaignContainerId)
        {
            // Example: with RepositoryPath "D:\Repo" and id 42 the result is "D:\Repo\42";
            // invariant culture keeps group separators out of the number.
            return Path.Combine(RepositoryPath, testCampaignContainerId.ToString(CultureInfo.InvariantCulture));
        }
    }

    internal class TestSetNamingProviderForDelivery : TestSetNamingProviderBase, ITestSetNamingProvider
    {
        public override string GetTestCampaignPath(long testCampaignContainerId)
        {
            return Path.Combine(DeliveryPath, testCampaignContainerId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns the plain test set path if no file exists there; otherwise it tries copy numbers
        /// 1, 2 and so on. Example: if the plain name and copy 1 both exist, the copy 2 path is
        /// returned. Existence is only checked, never created.
        /// </summary>
        public override string GetUniqueTestSetPath(TestSetIdentifier testSetIdentifier)
        {
            // Get TestCampaign path
            string testCampaignPath = GetTestCampaignPath(testSetIdentifier.TestCampaignContainerId);

            string testSetFileName = GetTestSetFileName(testSetIdentifier.TestKey);
            string resultPath = Path.Combine(testCampaignPath, testSetFileName);

            if (!File.Exists(resultPath))
                return resultPath;

            int testSetCopyNumber = 1;

            do
            {
                // The post-increment means the first copy number tried is 1.
                resultPath = Path.Combine(testCampaignPath,
                    GetTestSetFileName(testSetIdentifier.TestKey, testSetCopyNumber++));
            } while (File.Exists(resultPath));

            return resultPath;
        }

        public override string GetTestSetFileName(string testKey, int copyNumber)
        {
            return String.Format(Strings.TestSetFileNameWithCopyNumberFormat,
                testKey, copyNumber);
        }
    }
}
