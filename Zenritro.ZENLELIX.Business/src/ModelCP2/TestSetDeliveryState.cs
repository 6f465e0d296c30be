namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [System.Serializable]
    public enum TestSetDeliveryState
    {
        /// <summary>
        /// Unknown is 0, so an uninitialised state is neither OK nor Error.
        /// </summary>
        Unknown,
        OK,
        Error,
        /// <summary>
        /// The results were sent to the test server.
        /// </summary>
        Sent
    }
}
