namespace Zenritro.ZENLELIX.Business.Service
{
	#region	OpenTaskOrderingFactory class

	/// <summary>
	/// Factory class for Open Task Ordering Processes, return interface implementation based on the Part and Branching.
	/// </summary>
	public class OpenTaskOrderingFactory : IOpenTaskOrderingFactory
	{
		/// <summary>
		/// Factory method which returns a new implementation of IOpenTaskOrderingFactory
		/// </summary>
		/// <returns>IOpenTaskOrderingFactory</returns>
		public static IOpenTaskOrderingFactory Factory()
		{
			return new OpenTaskOrderingFactory();
		}

		/// <summary>
		/// Initializes OpenTaskOrderingFactory instance.
		/// </summary> 
		private OpenTaskOrderingFactory()
		{
		}

		#region IOpenTaskOrderingFactory Members

		/// <summary>
		/// Function which return implemented algorithm to run and filter the open item list for a test.
		/// </summary>
		/// <returns>IOpenTaskOrderingAlgorithm</returns>
		public IOpenTaskOrderingAlgorithm GetOpenTaskOrderingAlgorithm(ITestTaskOrderingTestProxy test)
		{
			return new OpenTestTaskOrderingAlgorithm(test);
		}

		/// <summary>
		/// Function which returns OpenTaskCode Parser for the ordering and applicability based on Parts in a test.
		/// </summary>
		/// <returns>IOpenTaskCodeParser</returns>
		public IOpenTaskCodeParser GetOpenTaskCodeParser()
		{
			return new OpenTaskCodeParser();
		}

		#endregion
	}
	#endregion
}
