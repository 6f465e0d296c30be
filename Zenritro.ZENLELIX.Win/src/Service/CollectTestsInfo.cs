using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Win.Service
{
	/// <summary>
	/// Shows the outcome of collecting the test sets from the test stations: the counts and the log.
	/// </summary>
	public class CollectTestsInfo : DistributeTestsInfo
	{
		public CollectTestsInfo(string message, string text)
			: base(message, text)
		{
			Text = Resources.MSG_ConfirmCollectTests_Title;
		}
	}
}
