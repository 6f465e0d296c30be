namespace Zenritro.ZENLELIX.Business.Service
{
    public static class ProxyUtilities
    {
        /// <summary>
        /// Text written for a value that is not set.
        /// </summary>
        public const string DBNull = "NULL";
    }
}
