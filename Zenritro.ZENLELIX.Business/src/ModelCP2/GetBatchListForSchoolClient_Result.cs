/*
 * Plain data holder for one batch row, with a test campaign container's id, name, start and end
 * dates and the batch's Guid.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
	public class GetBatchListForSchoolClient_Result
	{
		private long _TestCampaignContainerId;
		private string _TestCampaignContainerName;
		private System.DateTime _TestCampaignContainerStartDate;
		private System.DateTime _TestCampaignContainerEndDate;
		private System.Guid _BatchId;
		public long TestCampaignContainerId
		{
			get
			{
				return _TestCampaignContainerId;
			}
			set
			{
				_TestCampaignContainerId = value;
			}
		}
		public string TestCampaignContainerName
		{
			get
			{
				return _TestCampaignContainerName;
			}
			set
			{
				_TestCampaignContainerName = value;
			}
		}
		public System.DateTime TestCampaignContainerStartDate
		{
			get
			{
				return _TestCampaignContainerStartDate;
			}
			set
			{
				_TestCampaignContainerStartDate = value;
			}
		}
		public System.DateTime TestCampaignContainerEndDate
		{
			get
			{
				return _TestCampaignContainerEndDate;
			}
			set
			{
				_TestCampaignContainerEndDate = value;
			}
		}
		public System.Guid BatchId
		{
			get
			{
				return _BatchId;
			}
			set
			{
				_BatchId = value;
			}
		}
		/// <summary>
		/// Produces the name, a space, then start and end joined by a hyphen, with both dates in
		/// the current culture's default DateTime format; unset dates show as DateTime.MinValue and
		/// a null name gives an empty leading part.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} {1}-{2}", TestCampaignContainerName, 
				TestCampaignContainerStartDate, TestCampaignContainerEndDate);
		}
	}

}
