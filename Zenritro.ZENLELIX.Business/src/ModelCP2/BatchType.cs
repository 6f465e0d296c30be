namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Kind of batch downloaded from the test server.
    /// </summary>
    public enum BatchType
    {
        Tests,
        Tutorial
    }
}
