/*
 * Maps each business container type to the view's usage enum through a switch: four named values
 * map one to one, while Celoplocha and any value not listed share the CertifiedTesting branch.
 */
using System;
using System.Linq;

namespace Zenritro.ZENLELIX.Business.Service
{
    /// <summary>
    /// Convert enums from Business layer to enums in View layer
    /// </summary>
    public class TestUsageConvertor : ITestUsageConvertor
    {
        public TestUsageExtendedForView ConvertTestCampaignContainerType2TestUsage(ModelCP2.TestCampaignContainerType testCampaignContainerType)
        {
            switch (testCampaignContainerType)
            {
                case ModelCP2.TestCampaignContainerType.Skolni:
                    return TestUsageExtendedForView.SchoolTesting;
                case ModelCP2.TestCampaignContainerType.Domaci:
                    return TestUsageExtendedForView.HomeTesting;
                case ModelCP2.TestCampaignContainerType.Tutorial:
                    return TestUsageExtendedForView.Tutorial;
                case ModelCP2.TestCampaignContainerType.Nahledove:
                    return TestUsageExtendedForView.Preview;

                // Because of the shared default, a newly added container type falls back to
                // CertifiedTesting without an error.
                case ModelCP2.TestCampaignContainerType.Celoplocha:
                default:
                    return TestUsageExtendedForView.CertifiedTesting;
            }
        }
    }
}
