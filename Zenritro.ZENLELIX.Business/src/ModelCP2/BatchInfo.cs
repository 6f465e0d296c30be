/*
 * Holds descriptive data for one batch: a test campaign container's id, name, start and end dates,
 * a batch Guid and a Redizo value. Each property reads and writes its private field directly, with
 * no validation, so values are stored exactly as given, including an end date earlier than the
 * start date.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public class BatchInfo
    {
        int redizo;
        long testCampaignContainerId;
        /// <summary>
        /// Null until assigned, and the setter accepts null or empty names.
        /// </summary>
        string testCampaignContainerName;
        /// <summary>
        /// Unset dates stay at DateTime.MinValue, the default of the DateTime value type.
        /// </summary>
        DateTime testCampaignContainerStartDate;
        DateTime testCampaignContainerEndDate;
        Guid batchId;

        public int Redizo
        {
            get
            {
                return redizo;
            }
            set
            {
                redizo = value;
            }
        }

        public long TestCampaignContainerId
        {
            get
            {
                return testCampaignContainerId;
            }
            set
            {
                testCampaignContainerId = value;
            }
        }

        public string TestCampaignContainerName
        {
            get
            {
                return testCampaignContainerName;
            }
            set
            {
                testCampaignContainerName = value;
            }
        }

        public DateTime TestCampaignContainerStartDate
        {
            get
            {
                return testCampaignContainerStartDate;
            }
            set
            {
                testCampaignContainerStartDate = value;
            }
        }

        public DateTime TestCampaignContainerEndDate
        {
            get
            {
                return testCampaignContainerEndDate;
            }
            set
            {
                testCampaignContainerEndDate = value;
            }
        }

        public Guid BatchId
        {
            get
            {
                return batchId;
            }
            set
            {
                batchId = value;
            }
        }
    }
}
