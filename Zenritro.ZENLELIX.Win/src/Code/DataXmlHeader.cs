/*
 * A property bag with no behavior that holds a test's key, student and class details, file name,
 * start and end times, delivery state with its error text, PC name and campaign container id.
 */
using System;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    public class DataXmlHeader
    {
        public string TestKey { get; set; }

        public string StudentName { get; set; }

        public string Name { get; set; }

        public string Class { get; set; }

        public string SchoolYear { get; set; }

        public string FileName { get; set; }

        public DateTime DateStarted { get; set; }

        public DateTime DateEnded { get; set; }

        /// <summary>
        /// Typed with the business model's TestSetDeliveryState enum, unlike the free-text
        /// DeliveryErrorState below.
        /// </summary>
        public TestSetDeliveryState DeliveryState { get; set; }

        public string DeliveryErrorState { get; set; }

        public string PcName { get; set; }

        public long TestCampaignContainerId { get; set; }
    }
}
