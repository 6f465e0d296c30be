using System;

namespace Zenritro.ZENLELIX.Business.Service.TestSetManager
{
	/// <summary>
	///  Models the testCampaignContainerInfo tag
	/// </summary>
	public class TestCampaignContainerInfo
	{
		private long testCampaignContainerId;
		/// <summary>
		/// Gets or sets the test campaign id.
		/// </summary>
		/// <value>The test campaign id.</value>
		public long TestCampaignContainerId
		{
			get
			{
				return this.testCampaignContainerId;
			}
			set
			{
				this.testCampaignContainerId = value;
			}
		}

		private string testCampaignContainerName;
		/// <summary>
		/// Gets or sets the test campaign name.
		/// </summary>
		/// <value>The test campaign name.</value>
		public string TestCampaignContainerName
		{
			get
			{
				return this.testCampaignContainerName;
			}
			set
			{
				this.testCampaignContainerName = value;
			}
		}

		private DateTime?  generated;
		/// <summary>
		/// Gets or sets the date the test campaign was generated.
		/// </summary>
		/// <value>The generated.</value>
		public DateTime? Generated
		{
			get
			{
				return this.generated;
			}
			set
			{
				this.generated = value;
			}
		}

		private DateTime? lastModified;
		/// <summary>
		/// Gets or sets the date the test campaign was last modified.
		/// </summary>
		/// <value>The last modified.</value>
		public DateTime? LastModified
		{
			get
			{
				return this.lastModified;
			}
			set
			{
				this.lastModified = value;
			}
		}

		private DateTime? imported;
		/// <summary>
		/// Gets or sets the date the test campaign was last imported.
		/// </summary>
		/// <value>The imported.</value>
		public DateTime? Imported
		{
			get
			{
				return this.imported;
			}
			set
			{
				this.imported = value;
			}
		}

		private Business.ModelCP2.TestCampaignContainerType? testCampaignContainerType;
		/// <summary>
		/// Gets or sets the kind of Test Campaign Container
		/// </summary>
		/// <value>The type of the test campaign container.</value>
		public Business.ModelCP2.TestCampaignContainerType? TestCampaignContainerType
		{
			get
			{
				return this.testCampaignContainerType;
			}
			set
			{
				this.testCampaignContainerType = value;
			}
		}

	}

	/// <summary>
	///  Models the testKey and TestCampaignContainerId parts of the testSet tag.
	/// </summary>
	public class TestSetIdentifier
	{
		/// <summary>
		/// Gets or sets the test campaign id.
		/// </summary>
		/// <value>The test campaign id.</value>
		private long testCampaignContainerId;

		public long TestCampaignContainerId
		{
			get
			{
				return this.testCampaignContainerId;
			}
			set
			{
				this.testCampaignContainerId = value;
			}
		}

		private string testKey;
		/// <summary>
		/// Gets or sets the name of the test set file.
		/// </summary>
		/// <value>The name of the test set file.</value>
		public string TestKey
		{
			get
			{
				return this.testKey;
			}
			set
			{
				this.testKey = value;
			}
		}
	}
}
