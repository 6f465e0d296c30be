namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Steps of TestUploader; the names end the MSG_TestUpload_* resource names.
    /// </summary>
    public enum TestUploadStateEnum
    {
        CollectingTests,
        NoTests,
        Sending,
        Sent
    }

    /// <summary>
    /// Progress of TestUploader: the step, the number of the test set being sent, the sent and all test sets.
    /// </summary>
    public class TestUploadState
    {
        public TestUploadStateEnum State { get; private set; }

        public int TestNumber { get; private set; }

        public int TestsSent { get; private set; }

        public int TestsTotal { get; private set; }

        public TestUploadState(TestUploadStateEnum state, int testNumber, int testsSent, int testsTotal)
        {
            State = state;
            TestNumber = testNumber;
            TestsSent = testsSent;
            TestsTotal = testsTotal;
        }
    }
}
