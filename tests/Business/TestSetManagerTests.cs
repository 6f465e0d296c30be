/*
 * Exercises the test set manager on the repository and delivery folders taken from the application
 * settings. The tests cover saving a set and finding it by its key, opening it with the student's
 * key, writing and listing campaign info, and naming files on delivery. Both folders are deleted
 * in the constructor and in Dispose, so each test starts on empty folders and leaves none behind.
 * The Repository collection is shared with TestServerTests, which also deletes and fills the
 * repository folder.
 */
using System;
using System.IO;
using Xunit;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Win.Code.TestLoader;
using AppContext = Zenritro.ZENLELIX.Business.AppContext;

namespace Zenritro.ZENLELIX.Tests.Business
{
    /// <summary>
    /// Runs on the repository and delivery folders of the settings, emptied before each test.
    /// </summary>
    [Collection("Repository")]
    public class TestSetManagerTests : IDisposable
    {
        private readonly ITestSetManager _manager = TestSetManagerFactory.Factory().CreateTestSetManager();
        private readonly string _repository = AppContext.Current.RepositoryPath;
        private readonly string _delivery = AppContext.Current.DeliveryPath;

        public TestSetManagerTests()
        {
            // xUnit makes a new instance for each test, so this clears whatever an earlier run or
            // another class left in the same folders.
            Dispose();
        }

        public void Dispose()
        {
            foreach (string folder in new[] { _repository, _delivery })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void SavedTestSetIsFoundByItsKeyAndOpenedWithTheStudentsKey()
        {
            _manager.SaveTestSetToSpecificDirectory(Path.Combine(_repository, Sample.CampaignId.ToString()), Sample.TestSet(), true);

            // The key is searched in lower case and the set must still be found, so lookup by key
            // must not depend on case.
            TestSetIdentifier found = Assert.Single(_manager.FindTestSetsInRepository(Sample.TestKey.ToLowerInvariant()));
            Assert.Equal(Sample.CampaignId, found.TestCampaignContainerId);
            Assert.Equal(Sample.TestKey, Assert.Single(_manager.GetTestSetsFromCampaign(Sample.CampaignId)).TestKey);
            // another station reads the same file of the shared repository meanwhile
            string path = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository).GetTestSetPath(found);
            // The file stays open read-only with FileShare.Read while the header loads. The load
            // must therefore open it read-only and allow other readers, or it fails with a sharing
            // error.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal("Mathematics", _manager.LoadTestSetHeaderFromRepository(found).Name);
            }
            Assert.Equal(Sample.QuestionText, Sample.FirstQuestion(_manager.LoadTestSetFromRepository(found, Sample.StudentKey).Tests[0]).Question.QuestionText);
            // Another pupil's key must give null here, while the serializer itself throws for the
            // same case.
            Assert.Null(_manager.LoadTestSetFromRepository(found, "STUDENT2"));
            Assert.Empty(_manager.FindTestSetsInRepository("XYZWV"));
        }

        [Fact]
        public void CampaignInfoIsWrittenUpdatedAndListed()
        {
            var info = new TestCampaignContainerInfo { TestCampaignContainerId = Sample.CampaignId, TestCampaignContainerName = "Spring", TestCampaignContainerType = TestCampaignContainerType.Skolni };
            // All three writes go to one campaign, so the listing must hold one entry, with the
            // last name written and the type kept.
            _manager.CreateOrUpdateTestCampaignContainerInfoInRepository(info);
            info.TestCampaignContainerName = "";
            _manager.CreateOrUpdateTestCampaignContainerInfoInRepository(info);
            info.TestCampaignContainerName = "Autumn";
            _manager.CreateOrUpdateTestCampaignContainerInfoInRepository(info);

            TestCampaignContainerInfo read = Assert.Single(_manager.GetTestCampaignContainersInRepository());
            Assert.Equal("Autumn", read.TestCampaignContainerName);
            Assert.Equal(TestCampaignContainerType.Skolni, read.TestCampaignContainerType);
            // Generated must stay unset on info written this way, but LastModified must be filled
            // in.
            Assert.Null(read.Generated);
            Assert.NotNull(read.LastModified);
            ITestSetNamingProvider naming = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository);
            // Campaign info paths must match the info regex and test set paths in the same
            // campaign must not, so a scan for info files picks up no test sets.
            Assert.Matches(naming.CampaignInfoFileNameRegex, naming.GetTestCampaignInfoPath(Sample.CampaignId));
            Assert.DoesNotMatch(naming.CampaignInfoFileNameRegex, naming.GetTestSetPath(new TestSetIdentifier { TestCampaignContainerId = Sample.CampaignId, TestKey = Sample.TestKey }));
        }

        [Fact]
        public void EachDeliveryOfATestSetGetsItsOwnFileNamedByTheTestKey()
        {
            // Saving the same set twice must give two files, each named by the sample test key, so
            // a later delivery does not overwrite an earlier one.
            _manager.SaveTestSetToDelivery(Sample.TestSet());
            _manager.SaveTestSetToDelivery(Sample.TestSet());

            ITestSetNamingProvider naming = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Delivery);
            string[] files = Directory.GetFiles(naming.GetTestCampaignPath(Sample.CampaignId), naming.TestSetFileNameGetFilesPattern);
            Assert.Equal(2, files.Length);
            Assert.All(files, file => Assert.Equal(Sample.TestKey, naming.GetTestKeyFromFileName(file)));
        }
    }
}
