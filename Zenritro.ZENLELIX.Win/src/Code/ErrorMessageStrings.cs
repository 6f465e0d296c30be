namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Parts of the error messages of a failed batch download that get their own message box.
    /// </summary>
    static class ErrorMessageStrings
    {
        public const string WcfLimitExceeded = "maximum message size quota";
        public const string ZipSourceFileMaxedOut = "ZipSourceFileMaxedOut";
        public const string WcfSocketNotRespondding = "did not properly respond";
        public const string XmlCannotimportedTryAgain = "There is an error in XML document";
    }
}
