/*
 * Tests that a batch serialized as the test server does loads with its test sets in order and
 * already encrypted. They check that saving writes per-student test set files and an encrypted
 * resource file, which decrypt with keys drawn from the saved data. They also cover lazily reading
 * a resource file and replacing unknown resources with a message. Each test gets its own temporary
 * folder, which Dispose deletes.
 */
using System;
using System.IO;
using System.Text;
using iSET.Client.BussinesLogic;
using Xunit;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using Zenritro.ZENLELIX.Business.Utility;

namespace Zenritro.ZENLELIX.Tests.Business
{
    public class BatchTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the GUID-named folder is never shared
        /// between tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "batch-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check is needed because the test for a missing resource never creates the
            // folder.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// The batch as the test server writes it: each test set encrypted with its test and student key, each resource
        /// with the batch's resource password.
        /// </summary>
        private static string ServerBatch()
        {
            var batch = new Batch
            {
                Guid = Guid.NewGuid(),
                TestCampaignContainerId = Sample.CampaignId,
                TestCampaignContainerName = "Spring",
                TestCampaignContainerType = TestCampaignContainerType.Skolni,
                ResourcesPassword = "resources-password"
            };
            // Two test keys let the loading test check that their order survives serialization.
            foreach (string testKey in new[] { Sample.TestKey, "FGHIJ" })
            {
                TestSet testSet = Sample.TestSet(testKey);
                testSet.Batch = batch;
                batch.TestSets.Add(testSet);
            }
            batch.Resources.Add(new Resource { ResourceId = Sample.ResourceId, TestCampaignContainerId = Sample.CampaignId, Type = ResourceType.Text, Text = "2, 3, 5, 7", Name = "Primes", Batch = batch });
            return new ReflectionSerializer<Batch>(ReflectionSerializationFormat.Batch, true).Serialize(batch);
        }

        [Fact]
        public void LoadedBatchSavesItsTestSetsAndResourcesForTheStudent()
        {
            Batch batch = Batch.LoadBatch(ServerBatch());
            Assert.Equal(TestCampaignContainerType.Skolni, batch.TestCampaignContainerType);
            Assert.Equal(new[] { Sample.TestKey, "FGHIJ" }, new[] { batch.TestSets[0].TestKey, batch.TestSets[1].TestKey });
            // The loaded test sets are already encrypted, so Save can write them out as they are.
            Assert.True(batch.TestSets[0].IsAlreadyEncrypted);

            int errors = 0;
            // Save returns 2 here, matching the two test sets, and must not count any error.
            Assert.Equal(2, batch.Save(_folder, ref errors));
            Assert.Equal(0, errors);

            string testSetXml = File.ReadAllText(Path.Combine(_folder, "TestSet_" + Sample.TestKey + ".xml"));
            // The saved file opens only with the key that TestManager.GetCryptKey derives from
            // both the test key and the student key, which shows it is encrypted per student.
            TestSet testSet = new ReflectionSerializer<TestSet>(ReflectionSerializationFormat.TestSet, true)
                .Deserialize(testSetXml, TestManager.GetCryptKey(Sample.TestKey, Sample.StudentKey));
            Assert.Equal(new long[] { Sample.ResourceId }, testSet.GetResourceIdList());

            // The resource text must not appear in plain form. The file opens with the
            // ResourcesPassword carried inside the decrypted test set, so that set must be read
            // first.
            string resourcesXml = File.ReadAllText(Path.Combine(_folder, Consts.Resource30FileName));
            Assert.DoesNotContain("2, 3, 5, 7", resourcesXml);
            ResourceList resources = new ReflectionSerializer<ResourceList>(ReflectionSerializationFormat.Resource, true)
                .Deserialize(resourcesXml, testSet.ResourcesPassword);
            // Fills each task's ResourcePost from the list. The format string is used only for ids
            // the list lacks, as the next test shows.
            testSet.AssignResources(resources, "missing {0}");
            Resource assigned = testSet.Tests[0].Testlet.TestTasks[0].Task.ResourcePost;
            Assert.Equal("2, 3, 5, 7", assigned.Text);
            Assert.Equal("Primes", assigned.Name);
        }

        [Fact]
        public void ResourceMissingFromTheListIsReplacedByTheMessage()
        {
            TestSet testSet = Sample.TestSet();

            // The list is empty, so the test set's only resource is missing. Its id replaces {0};
            // an id of 41, for example, would give "missing 41".
            testSet.AssignResources(new ResourceList(), "missing {0}");

            Assert.Equal("missing " + Sample.ResourceId, testSet.Tests[0].Testlet.TestTasks[0].Task.ResourcePost.Text);
        }

        [Fact]
        public void CampaignResourceFileIsReadLazilyAndDecryptedWithTheResourcePassword()
        {
            // The folder is created by hand because nothing is saved in this test.
            Directory.CreateDirectory(_folder);
            string path = Path.Combine(_folder, Consts.Resource30FileName);
            string encrypted = StringCrypt.Encrypt("<Text>2, 3, 5, 7</Text><I>Primes</I>", "resources-password");
            // Two resources sit between the header and footer elements. The second, a Picture in
            // plain text, is not among the ids asked for, so Assert.Single requires the reader to
            // skip it.
            File.WriteAllText(path, ResourceList.HeaderElement
                + "<Resource Id=\"41\" TestCampaignContainerId=\"7\" Type=\"Text\" Format=\"Other\">\n  <Encrypted>" + encrypted + "</Encrypted></Resource>"
                + "<Resource Id=\"42\" Type=\"Picture\"><Text>not asked for</Text></Resource>"
                + ResourceList.FooterElement, Encoding.UTF8);

            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                ResourceList resources = ResourceList.FromFileLazy(stream, "resources-password", new long[] { Sample.ResourceId });

                Resource resource = Assert.Single(resources.Resources);
                Assert.Equal(ResourceType.Text, resource.Type);
                Assert.Equal("2, 3, 5, 7", resource.Text);
                Assert.Equal("Primes", resource.Name);
            }
        }
    }
}
