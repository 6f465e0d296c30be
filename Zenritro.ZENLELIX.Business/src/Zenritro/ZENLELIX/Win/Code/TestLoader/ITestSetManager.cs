/*
 * Loads and saves test campaign container info and test sets in a repository, a delivery location,
 * a given directory or an arbitrary file. Campaign info is looked up by container id, subdirectory
 * name or file path. Test sets are found by test key or campaign as TestSetIdentifier values, then
 * loaded whole for a student or as a header only.
 */
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;

namespace Zenritro.ZENLELIX.Win.Code.TestLoader
{
    /// <summary>
    /// None of the implementations of this interface should be saving stuff directly. They should all call Business.ModelCP2.Serialization.Serializer for this.
    /// </summary>
    public interface ITestSetManager
    {
        List<TestCampaignContainerInfo> GetTestCampaignContainersInRepository();

        TestCampaignContainerInfo GetTestCampaignContainerInfoFromRepository(long testCampaignContainerId);

        TestCampaignContainerInfo GetTestCampaignContainerInfoFromRepository(string subDirName);

        TestCampaignContainerInfo GetTestCampaignContainerInfoFromArbitraryFile(string fileName);

        void CreateOrUpdateTestCampaignContainerInfoInRepository(TestCampaignContainerInfo testCampaignContainerInfo);

        /// <summary>
        /// Loading a whole test set needs a student key as well; the header-only load below does
        /// not.
        /// </summary>
        TestSet LoadTestSetFromRepository(TestSetIdentifier testSetId, string studentKey);

        TestSet.TestSetXmlHeader LoadTestSetHeaderFromRepository(TestSetIdentifier testSetId);

        List<TestSetIdentifier> FindTestSetsInRepository(string testKey);

        List<TestSetIdentifier> GetTestSetsFromCampaign(long testCampaignContainerId);

        /// <summary>
        /// Only this save offers an encryption choice, and only the delivery save returns a string.
        /// </summary>
        void SaveTestSetToSpecificDirectory(string rootPath, TestSet testSet, bool useEncryption);
        string SaveTestSetToDelivery(TestSet testSet);
        void CreateOrUpdateTestCampaignContainerInfoIntoArbitraryFile(TestCampaignContainerInfo testCampaignContainerInfo,
            string infoFilePath);
    }
}
