namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Steps of a batch download that BatchDownloader reports to its ProgressChanged handlers.
    /// </summary>
    public enum DownloadAndProcessStateEnum
    {
        Downloading,
        DownloadingTutorial,
        ProcessingTestSets,
        ProcessingResources,
        DeletingTempFiles
    }
}
