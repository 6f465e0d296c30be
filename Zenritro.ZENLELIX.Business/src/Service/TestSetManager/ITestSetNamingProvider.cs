/*
 * Builds folder paths and file names for test sets and campaign info under a repository root and a
 * delivery root, and reads test keys back from file names. The file name search pattern is given
 * as a string, while test set and campaign info names are matched by Regex objects.
 */
using System.Text.RegularExpressions;

namespace Zenritro.ZENLELIX.Business.Service.TestSetManager
{
    public interface ITestSetNamingProvider
    {
        string RepositoryPath { get; }
        string DeliveryPath { get; }

        string TestSetFileNameGetFilesPattern { get; }
        Regex TestSetFileNameRegex { get; }
        Regex CampaignInfoFileNameRegex { get; }

        string GetTestCampaignPath(long testCampaignContainerId);
        string GetTestCampaignInfoPath(long testCampaignContainerId);
        string GetTestSetPath(TestSetIdentifier testSetIdentifier);
        /// <summary>
        /// Has two overloads, one with and one without a copy number for the same test key.
        /// </summary>
        string GetTestSetFileName(string testKey);
        string GetUniqueTestSetPath(TestSetIdentifier testSetIdentifier);
        string GetTestSetFileName(string testKey, int copyNumber);
        string GetTestKeyFromFileName(string fileName);
    }
}
