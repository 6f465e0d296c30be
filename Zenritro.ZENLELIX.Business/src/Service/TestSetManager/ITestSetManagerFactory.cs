/*
 * Creates a test set manager, and a naming provider for either the repository or the delivery
 * location.
 */
using Zenritro.ZENLELIX.Win.Code.TestLoader;

namespace Zenritro.ZENLELIX.Business.Service.TestSetManager
{
    public interface ITestSetManagerFactory
    {
        ITestSetManager CreateTestSetManager();
        ITestSetNamingProvider CreateTestSetNamingProvider(NamingLocationEnum namingLocation);
    }
}
