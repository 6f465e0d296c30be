/*
 * Creates a new instance on every call and keeps no state. Only a Delivery location gets the
 * delivery naming provider; every other value, including an undefined one, gets the repository
 * provider.
 */
using Zenritro.ZENLELIX.Win.Code.TestLoader;

namespace Zenritro.ZENLELIX.Business.Service.TestSetManager
{
    public class TestSetManagerFactory : ITestSetManagerFactory
    {
        public static ITestSetManagerFactory Factory()
        {
            return new TestSetManagerFactory();
        }

        public ITestSetManager CreateTestSetManager()
        {
            return new TestSetManager();
        }

        public ITestSetNamingProvider CreateTestSetNamingProvider(NamingLocationEnum namingLocation)
        {
            if (namingLocation == NamingLocationEnum.Delivery)
            {
                return new TestSetNamingProviderForDelivery();
            }
            return new TestSetNamingProviderForRepository();
        }
    }
}
