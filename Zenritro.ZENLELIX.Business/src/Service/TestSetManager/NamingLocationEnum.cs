/*
 * Picks the root a naming provider works under: repository or delivery.
 */
namespace Zenritro.ZENLELIX.Business.Service.TestSetManager
{
    public enum NamingLocationEnum
    {
        Repository,
        Delivery
    }
}
