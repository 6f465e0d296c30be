namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Result of a batch download (BatchResult.Result).
    /// </summary>
    public enum DownloadAndProcessBatchResultEnum
    {
        Success,
        NoData,
        ConnectionErrorWithStackTrace,
        UnzipError,
        ConfigError,
        IOErrorWithStackTrace,
        SomeTestSetsAreCorrupted,
        SomeResourceFilesAreCorrupted
    }
}
