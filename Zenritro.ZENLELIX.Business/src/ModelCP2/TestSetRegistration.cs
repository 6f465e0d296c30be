/*
 * Names of the attributes on the root element of a test set. Readers and writers share these
 * constants, so a changed value no longer matches attributes already written under the old name.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Names of the attributes of a test set's root element, as <see cref="TestSet"/> writes them.
    /// </summary>
    public static class TestSetRegistration
    {
        public const string VERSION_ATTRIBUTE = "Version";
        public const string TEST_KEY_ATTRIBUTE = "TestKey";
        public const string STUDENT_NAME_ATTRIBUTE = "Student";
        public const string TEST_NAME_ATTRIBUTE = "Name";
        public const string CLASS_ATTRIBUTE = "Class";
        public const string SCHOOL_YEAR_ATTRIBUTE = "SchoolYear";
        public const string DATE_STARTED_ATTRIBUTE = "DateStarted";
        public const string DATE_ENDED_ATTRIBUTE = "DateEnded";
        public const string DELIVERY_STATE_ATTRIBUTE = "DeliveryState";
        public const string DELIVERY_ERROR_STATE_ATTRIBUTE = "DeliveryErrorState";
        /// <summary>
        /// The identifier is spelled as it stands; references to it must use this spelling.
        /// </summary>
        public const string TEST_CAMPAIGN_CONTAINER_ID_ARTIBUTE = "TestCampaignContainerId";
    }
}
