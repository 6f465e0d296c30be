using Zenritro.ZENLELIX.Business.Model;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Business.Service
{
    /// <summary>
    /// Represents a convertor of enums which deals with representing Test-Usage options in different layers.
    /// The enums describe the Usage of tests. However they were designed for different layers, so convertion may be needed.
    /// </summary>
    public interface ITestUsageConvertor
	{
		/// <summary>
		/// Maps a container type to the view usage enum.
		/// </summary>
		TestUsageExtendedForView ConvertTestCampaignContainerType2TestUsage( TestCampaignContainerType testCampaignContainerType );
	}

	/// <summary>
	/// The first three members reuse TestUsage values 1, 2 and 4. Tutorial (8) and Preview (16)
	/// take the next free bits so they never collide with them.
	/// </summary>
	public enum TestUsageExtendedForView
    {
        CertifiedTesting = TestUsage.CertifiedTesting,
        SchoolTesting = TestUsage.SchoolTesting,
        HomeTesting = TestUsage.HomeTesting,
        Tutorial = 1 << 3,
        Preview = 1 << 4,
        Survey = 1 << 5
    };
}
