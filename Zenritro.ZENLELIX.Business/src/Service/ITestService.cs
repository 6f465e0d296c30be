using System;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy;
using Zenritro.ZENLELIX.Business.Model;

namespace Zenritro.ZENLELIX.Business.Service
{
    public interface ITestService
    {
        /// <summary>
        /// Takes a password hash, not the plain password.
        /// </summary>
        Boolean LoginUser( String userName, String passwordHash );

        /// <summary>
        /// Temporary implementation.
        /// </summary>
        /// <returns>The Base64-encoded of a serialized .zip batch of tests.</returns>
        String DownloadBatch(long? testCampaignContainerId, string userName, String passwordHash);

        /// <summary>
        /// Temporary implementation for the "student downloads test" phase.
        /// </summary>
        /// <param name="testKey">The ID (this what is transfered to the students as EnrollmentNo) uniquely identifying the test.</param>
        /// <returns>The Base64-encoded of a serialized .zip test set.</returns>
        String DownloadTestSet(string userName, String passwordHash, String testKey);

        /// <summary>
        /// Temporary implementation for marking that a test begun - currently it is used (maybe we want to add some meaning to
        /// this method) so that the server knows to which test should it redirect us.
        /// </summary>
        /// <param name="testKey">The ID of the test we are starting and want the server to cache for us.</param>
        /// <param name="studentKey">ID of the client for which we want the server to cache the test for</param>
        void OpenTest(String testKey, String studentKey, long testId);

        /// <summary>
        /// StartTest comes after OpenTest in the lifecycle; the server learns which test the
        /// student is on.
        /// </summary>
        void StartTest(String testKey, String studentKey, long testId);

        /// <summary>
        /// Temporary implementation for marking the end of a test - currently used only for testing purposes so that the server
        /// knows we finished the downloading.
        /// </summary>
        /// <param name="testKey">The ID of the test we are ending.</param>
        /// <param name="studentKey">The student ID for whom we are ending the downloading.</param>
        void EndTest(String testKey, String studentKey, long testId);

        /// <summary>
        /// Temporary implementation for the "student uploads test" phase.
        /// </summary>
        /// <param name="testKey">The ID of the test to which the uploaded test set belongs.</param>
        /// <param name="testSet">The Base64-encoded of a serialized .zip test set.</param>
        void UploadTestSet( string testKey, string studentKey, string testSet );


        /// <summary>
        /// Retrieves the current time on the server, where UtcNow is used. Because we don't support time zones at the moment, and the server is on UTC time, so the client has to convert to local.
        /// </summary>
        DateTime GetServerTime();
        /// <summary>
        /// GetServerTime and GetServerUtcTime return separate values; per the note above, any local
        /// conversion happens on the client.
        /// </summary>
        DateTime GetServerUtcTime();

        /// <summary>
        /// The "2" variants identify the test by Guid instead of by a long id.
        /// </summary>
        void OpenTest2(string testKey, string studentKey, Guid testId);

        void StartTest2(string testKey, string studentKey, Guid testId);

        void EndTest2(string testKey, string studentKey, Guid testId);

        /// <summary>
        /// Upload by administrator credentials, not by student key.
        /// </summary>
        void UploadTestSetByAdmin(string login, string password, string testKey, string testSet);

        /// <summary>
        /// This new implementation of DownloadBatch sends back a batch ID and the Base64-encoded stream of a serialized .zip file.
        /// </summary>
        /// <param name="testCampaignContainerId">The ID of the test campaign container is used by clients to uniquely identify a batch.</param>
        BatchStream DownloadBatch2(long? testCampaignContainerId, string userName, String passwordHash);

        BatchStream DownloadTutorial();
        /// <summary>
        /// Both ids are nullable.
        /// </summary>
        GetBatchListForSchoolClient_Result[] GetBatchListForSchool(long? schoolId, long? redizo);

        BatchInfo GetBatchInfo(String testkey, String studentkey);

        /// <summary>
        /// Resets by batch Guid.
        /// </summary>
        void ResetBatchDownloadTime(Guid batchId);
    }

    public interface ITestServiceFactory
    {
        ITestService CreateInstance();
    }
}
