/*
 * Holds one boolean flag for each of the twelve DataXmlHeader properties, under the same names;
 * nothing here sets them, so what true means depends on the code that fills it.
 */
namespace Zenritro.ZENLELIX.Win.Code
{
    public class DataXmlHeaderLoadedState
    {
        public bool TestKey { get; set; }

        public bool StudentName { get; set; }

        public bool Name { get; set; }

        public bool Class { get; set; }

        public bool SchoolYear { get; set; }

        public bool FileName { get; set; }

        public bool DateStarted { get; set; }

        public bool DateEnded { get; set; }

        public bool DeliveryState { get; set; }

        public bool DeliveryErrorState { get; set; }

        public bool PcName { get; set; }

        public bool TestCampaignContainerId { get; set; }
    }
}
