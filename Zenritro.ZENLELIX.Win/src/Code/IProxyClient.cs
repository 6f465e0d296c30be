namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Hands the test sets to the test stations and collects them back.
    /// </summary>
    public interface IProxyClient
    {
        void DistributeFiles();

        void CollectFiles();
    }
}
