/*
 * Downloads test and tutorial batches from the web service on a background worker, writes each
 * batch's test sets into the local repository, and merges the batch's resource section into the
 * container's resource file. Download packs its arguments into a DownloadBatchBGWArgs;
 * bgw_DownloadBatch fetches the files, may wipe existing repository content, and passes them to
 * InitiateDownloadedBatches, which runs ProcessBatch, ReadAndStoreTestSets and UpdateRepository
 * for each file. Callers get progress and completion through the worker's own events, and the
 * outcome of a run builds up in one BatchResult. Each run ends by signalling a named system event,
 * and the paths of downloaded files are kept in a static list so they can be deleted later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Utility;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Zenritro.ZENLELIX.Business.Helpers;
using System.ComponentModel;
using System.Threading;

namespace Zenritro.ZENLELIX.Win.Code
{
    class BatchDownloader
    {
        /// <summary>
        /// UpdateRepository searches for these two markers to cut the resource section out of a
        /// batch file.
        /// </summary>
        const string xmlHeader = "<Resources>";
        const string xmlFooter = "</Resources>";
        const string tutorialTestCampaignContainerId = "13";
        const string XML_DECLARETION = "<Resources>";

        /// <summary>
        /// Name of the system-wide event that NotifyApplication signals when a download run ends,
        /// so any process that opens the same name can see it.
        /// </summary>
        const string applicationEventHandleName = "Zenritro.ZENLELIX.Win.DownloadHandle";

        /// <summary>
        /// Shared by all instances and filled from the worker thread, so every access takes a lock
        /// on the list itself.
        /// </summary>
        static readonly List<string> downloadedFiles = new List<string>();

        readonly BackgroundWorker backgroundWorker = null;
        readonly TestLoader.ITestSetManager testSetManager = TestSetManagerFactory.Factory().CreateTestSetManager();
        /// <summary>
        /// The naming provider works against the repository location, so the test set paths it
        /// returns point into the local repository.
        /// </summary>
        readonly ITestSetNamingProvider testSetNamingProvider = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository);

        public BatchDownloader()
        {
            // A single worker per instance, so a second Download call while a run is still going
            // is rejected by BackgroundWorker.RunWorkerAsync with an InvalidOperationException.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(bgw_DownloadBatch);
        }

        public void Download(long? testCampaignContainerId, bool deleteExisting, int timeout, BatchType batchType)
        {
            // The single-type constructor produces a BatchTypes list with one entry, so only that
            // kind of batch is downloaded.
            var args = new DownloadBatchBGWArgs(batchType);
            args.DeleteExisting = deleteExisting;
            args.TestCampaignContainerId = testCampaignContainerId;
            args.Timeout = timeout;
            backgroundWorker.RunWorkerAsync(args);
        }
    	
        public void Download(long? testCampaignContainerId, bool deleteExisting, int timeout, BatchType batchType, BatchType omitType)
        {
            // Both types go into BatchTypes in this order; bgw_DownloadBatch always checks Tests
            // before Tutorial, whatever the order.
            var args = new DownloadBatchBGWArgs(batchType, omitType);
            args.DeleteExisting = deleteExisting;
            args.TestCampaignContainerId = testCampaignContainerId;
            args.Timeout = timeout;
            backgroundWorker.RunWorkerAsync(args);
        }

        /// <summary>
        /// Forwards subscriptions to the worker, so handlers receive the BatchResult in e.Result on
        /// the context that started the run.
        /// </summary>
        public event RunWorkerCompletedEventHandler DownloadCompleted
        {
            add { backgroundWorker.RunWorkerCompleted += value; }
            remove { backgroundWorker.RunWorkerCompleted -= value; }
        }

        public event ProgressChangedEventHandler ProgressChanged
        {
            add { backgroundWorker.ProgressChanged += value; }
            remove { backgroundWorker.ProgressChanged -= value; }
        }


        /// <summary>
        /// Opens the named event if it already exists; otherwise creates it initially signalled and
        /// auto-reset, so each Set releases one waiter.
        /// </summary>
        public static EventWaitHandle GetApplicationEventHandle()
        {
            try
            {
                return EventWaitHandle.OpenExisting(applicationEventHandleName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return new EventWaitHandle(true, EventResetMode.AutoReset, applicationEventHandleName);
            }
        }
        public static void NotifyApplication()
        {
            var eventHandle = GetApplicationEventHandle();
            // Signals the event and closes only this process's handle; the named event stays alive
            // while other handles to it are open.
            eventHandle.Set();
            eventHandle.Close();
        }

        /// <summary>
        /// Deletes the downloaded batch files that are still on the disk.
        /// </summary>
        public static void ClearMemoryFileCache()
        {
            // The lock also covers the deletes, so the worker cannot add paths while the list is
            // being walked.
            lock (downloadedFiles)
            {
                foreach (var file in downloadedFiles)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        LogManager.ErrorFormat(ex, "Cannot delete batch file: {0}", file);
                    }
                }
                // The list is emptied even when some deletes failed, so files that failed to
                // delete are not retried by a later call.
                downloadedFiles.Clear();
            }
        }

        /// <summary>
        /// DoWork handler. It builds the BatchResult, downloads the requested batches, optionally
        /// clears old repository content and processes the files; each early return still leaves
        /// the result in e.Result.
        /// </summary>
        private void bgw_DownloadBatch(object sender, DoWorkEventArgs e)
        {
            try
            {
                var argument = e.Argument as DownloadBatchBGWArgs;
                BatchResult result = new BatchResult(argument.BatchTypes);
                result.Result = DownloadAndProcessBatchResultEnum.Success;
                // The result is attached before any work starts, so every early return below still
                // delivers a result, Success unless a later step changes it.
                e.Result = result;
                Dictionary<BatchType, string> batchXmlFiles = new Dictionary<BatchType, string>();


                // When onlyProcessing is set, the whole body is skipped and the run completes with
                // Success and no files.
                if (!argument.onlyProcessing)
                {
                    var wsProxy = AppContext.CreateWebServiceReference(argument.Timeout);

                    try
                    {
                        // Progress is a static event, so the handler is removed in the finally
                        // block; otherwise this instance would stay subscribed after the run.
                        BatchStream.Progress += batchStream_Progress;

                        long? testCampaignContainerId = argument.TestCampaignContainerId;
                        BatchStream batchStream = null;
                        var success = true;
                        if (argument.BatchTypes.Contains(BatchType.Tests))
                        {
                            batchStream = wsProxy.DownloadBatch2(testCampaignContainerId, AppContext.Current.CurrentUser.Login, AppContext.Current.CurrentUser.Password);
                            // If the Tests download gives no stream or no file path, success turns
                            // false and the Tutorial download is skipped.
                            if (batchStream != null && batchStream.FilePath != null)
                                batchXmlFiles.Add(BatchType.Tests, batchStream.FilePath);
                            else
                                success = false;
                        }     
                        // Tutorial is fetched only when Tests was not requested or its download
                        // worked; a missing tutorial file does not change success.
                        if (success && argument.BatchTypes.Contains(BatchType.Tutorial))
                        {
                            backgroundWorker.ReportProgress(0, new DownloadBatchUserState(DownloadAndProcessStateEnum.DownloadingTutorial, 0, 0, 0));
                            batchStream = wsProxy.DownloadTutorial();
                            if (batchStream != null && batchStream.FilePath != null)
                                batchXmlFiles.Add(BatchType.Tutorial, batchStream.FilePath);
                        }
                        // Paths are recorded before the empty check so that ClearMemoryFileCache
                        // can later remove whatever did arrive.
                        lock (downloadedFiles)
                            downloadedFiles.AddRange(batchXmlFiles.Values);
                        if (!batchXmlFiles.Any())
                        {
                            // Example: Tests requested and the service returns null, so success is
                            // false, Tutorial is skipped, the dictionary is empty and the result
                            // is NoData.
                            result.Result = DownloadAndProcessBatchResultEnum.NoData;
                            return;
                        }                      

                    }
                    catch (Exception downloadException)
                    {
                        // Any exception during download ends the run with the exception kept,
                        // before any existing repository files are deleted.
                        result.Result = DownloadAndProcessBatchResultEnum.ConnectionErrorWithStackTrace;
                        result.Exception = downloadException;
                        return;
                    }
                    finally
                    {
                        BatchStream.Progress -= batchStream_Progress;
                    }

                    // Deletion runs only after a download has succeeded. A Tests batch clears the
                    // whole repository tree; a Tutorial-only batch clears just the top-level files
                    // of the tutorial container folder.
                    if (argument.DeleteExisting)
                    {
                        if (argument.BatchTypes.Contains(BatchType.Tests))
                        {
                            FileSystemHelper.DeleteAllFiles(AppContext.Current.RepositoryPath, System.IO.SearchOption.AllDirectories);
                        }
                        else if (argument.BatchTypes.Contains(BatchType.Tutorial))
                        {
                            FileSystemHelper.DeleteAllFiles(Path.Combine(AppContext.Current.RepositoryPath, tutorialTestCampaignContainerId), System.IO.SearchOption.TopDirectoryOnly);
                        }
                    }

                    // Passes true, so InitiateDownloadedBatches deletes each downloaded file once
                    // every batch has been processed.
                    InitiateDownloadedBatches(wsProxy, result, batchXmlFiles, true);
                }
            }
            finally
            {
                // In a finally block, so the application event is signalled on success, on NoData,
                // on a download error and on an unhandled exception.
                NotifyApplication();
            }
        }

        /// <summary>
        /// Forwards byte counts from the batch stream as Downloading progress; the percentage
        /// argument is always 0 and the state object carries the numbers.
        /// </summary>
        private void batchStream_Progress(object sender, ProgressEventArgs e)
        {
            backgroundWorker.ReportProgress(0, new DownloadBatchUserState(DownloadAndProcessStateEnum.Downloading, e.BytesRead, e.BytesTotal, 0));
        }

        /// <summary>
        /// Processes every downloaded file in dictionary order and records each file's test set
        /// count under its batch type, before any file is deleted. For a file that fails,
        /// ProcessBatch returns Consts.WrongInt, and that value is what gets recorded.
        /// </summary>
        private void InitiateDownloadedBatches(ITestService wsProxy, BatchResult result, Dictionary<BatchType, string> batchFiles, bool deleteExisting)
        {
            foreach (var kvp in batchFiles)
            {
                backgroundWorker.ReportProgress(0, new DownloadBatchUserState(DownloadAndProcessStateEnum.ProcessingTestSets, 0, 0, 0));

                var info = Batch.GetBatchHeader(kvp.Value);
                // The header is read first because the server call needs the batch id from it.
                wsProxy.ResetBatchDownloadTime(info.Id);
                int numberOfTestSets = BatchDownloader.ProcessBatch(backgroundWorker, testSetManager, testSetNamingProvider, result, info, kvp.Value);
                result.DownloadedTestSets.Add(kvp.Key, numberOfTestSets);                               
            }

            backgroundWorker.ReportProgress(0, new DownloadBatchUserState(DownloadAndProcessStateEnum.DeletingTempFiles, 0, 0, 0));
            foreach (var kvp in batchFiles)
            {
                if (deleteExisting)
                    File.Delete(kvp.Value);
            }           
        }

	
        #region utility static methods

        /// <summary>
        /// Funtion that read the batch and extract all the testset and store them in the working folder
        /// </summary>
        public static int ProcessBatch(BackgroundWorker backgroundWorker, TestLoader.ITestSetManager testSetManager, ITestSetNamingProvider testSetNamingProvider, BatchResult result, Batch.BatchXmlHeader info, string tfn)
        {
            // Registers the container in the repository first, then writes its test sets, then
            // merges its resources. On a missing file or any exception, it records the path, sets
            // an error result and returns Consts.WrongInt.
            int numberOfTestSets = 0;

            //check if the file exists
            if (!File.Exists(tfn))
            {
                result.Result = DownloadAndProcessBatchResultEnum.UnzipError;
                result.BatchPaths.Add(tfn);
                return Consts.WrongInt;
            }
    
            try
            {
                var testCampaignContainerInfo = new TestCampaignContainerInfo();
                testCampaignContainerInfo.TestCampaignContainerId = info.TestCampaignContainerId;
                // When the header has no container name, the id formatted with invariant culture
                // is used, so the name does not depend on the machine's locale.
                testCampaignContainerInfo.TestCampaignContainerName = info.TestCampaignContainerName ?? info.TestCampaignContainerId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                testCampaignContainerInfo.Generated = info.Generated;
                // Imported uses local time, while Generated comes from the batch header as it is.
                testCampaignContainerInfo.Imported = DateTime.Now;
                testCampaignContainerInfo.TestCampaignContainerType = info.TestCampaignContainerType;
                
                testSetManager.CreateOrUpdateTestCampaignContainerInfoInRepository(testCampaignContainerInfo);
                
                using(XmlReader reader = new XmlTextReader(tfn))
                {
                    numberOfTestSets = ReadAndStoreTestSets(backgroundWorker, testSetNamingProvider, result, reader);
                }

                UpdateRepository(backgroundWorker, tfn);
                
            }
            catch (Exception ex)
            {
                // This overwrites any result set earlier, including SomeTestSetsAreCorrupted from
                // ReadAndStoreTestSets.
                result.Result = DownloadAndProcessBatchResultEnum.IOErrorWithStackTrace;
                result.Exception = ex;
                result.BatchPaths.Add(tfn);
                return Consts.WrongInt;
            }

            return numberOfTestSets;
        }

        /// <summary>
        /// Extracts all the testset from a received batch and write all the xml in a local folder
        /// </summary>
        public static int ReadAndStoreTestSets(BackgroundWorker backgroundWorker, ITestSetNamingProvider testSetNamingProvider, BatchResult result, XmlReader reader)
        {
            // Writes every top-level TestSet element to the path the naming provider gives for its
            // test key and container. Elements that fail are counted and skipped, and the return
            // value counts only those written.
            int processed = 0;
            int corrupted = 0;
            
            // Moves forward to the first element named like TestSet.ClassName; if there is none,
            // the reader reaches the end and the next loop does not run.
            while (reader.Read() && reader.Name != TestSet.ClassName)
            {
            }

            // MoveToContent skips whitespace between siblings, and ReadOuterXml moves past the
            // element it reads. The loop therefore walks consecutive TestSet siblings and stops at
            // the first other element or at the end.
            while (reader.MoveToContent() == XmlNodeType.Element && reader.Name == TestSet.ClassName)
            {
                try
                {
                    string xml = reader.ReadOuterXml();
                    var header = TestSet.TestSetXmlHeader.LoadFromXml(xml);
                    string path = testSetNamingProvider.GetTestSetPath(new TestSetIdentifier { TestKey = header.TestKey, TestCampaignContainerId = header.TestCampaignContainerId });

                    FileSystemHelper.EnsureFileDirectory(path, true);
                    // Existing files are overwritten, so a test set appearing twice in a batch
                    // ends up with its last copy.
                    File.WriteAllText(path, xml);
                    processed++;
                    if (backgroundWorker != null)
                    {
                        backgroundWorker.ReportProgress(0, new DownloadBatchUserState(DownloadAndProcessStateEnum.ProcessingTestSets, 0, 0, processed));
                    }
                }
                catch
                {
                    // Header parsing, path lookup and writing failures all end up here and go no
                    // further than this count.
                    corrupted += 1;
                }

            }
            // Example: five TestSet elements, one with a bad header, gives processed 4 and
            // corrupted 1. The method returns 4 and the result becomes SomeTestSetsAreCorrupted;
            // with no corrupted elements the result is left unchanged.
            if (corrupted > 0)
            {
                result.Result = DownloadAndProcessBatchResultEnum.SomeTestSetsAreCorrupted;
                result.CorruptedTestSets = corrupted;
            }
            return processed;
        }

        /// <summary>
        /// Scan a file with resources and update/insert them in the local repository
        /// </summary>
        public static void UpdateRepository(BackgroundWorker backgroundWorker, string tfn)
        {
            // Reads the header again on its own so the target container folder is known.
            Batch.BatchXmlHeader info = Batch.GetBatchHeader(tfn);

            using (FileStream fs = new FileStream(tfn, FileMode.Open, FileAccess.Read))
            {
                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(0, new DownloadBatchUserState(DownloadAndProcessStateEnum.ProcessingResources, 0, 0, 0));
                }

                long start = Zenritro.ZENLELIX.Business.ModelCP2.Serialization.FileStreamOperation.FindFirst(fs, xmlHeader);
                // Processing goes on only when FindFirst returns a positive position; otherwise
                // the resource section is skipped without error.
                if (start > 0)
                {
                    // Example: header found at 100 plus its 11 characters gives start 111. A
                    // footer found at 500 gives a copy of 389 bytes, so end is used as an offset
                    // from the start of the file.
                    start = start + xmlHeader.Length;
                    fs.Seek(start, SeekOrigin.Begin);

                    long end = Zenritro.ZENLELIX.Business.ModelCP2.Serialization.FileStreamOperation.FindFirst(fs, xmlFooter);
                    if (end > 0)
                    {
                        // The temporary file holds the section wrapped again in opening and
                        // closing markers, so it is a standalone resource document that
                        // MergeResourceListFiles can read.
                        string temporaryPath = Path.Combine(AppContext.Current.RepositoryPath, string.Format("temp{0}.xml", Consts.Resource30FileName));
                        using (FileStream temporaryFileStream = new FileStream(temporaryPath, FileMode.Create, FileAccess.Write))
                        {
                            byte[] data = Encoding.UTF8.GetBytes(XML_DECLARETION);
                            temporaryFileStream.Write(data, 0, data.Length);

                            // The stream is moved back to start because the footer search moved it
                            // forward.
                            fs.Seek(start, SeekOrigin.Begin);

                            Zenritro.ZENLELIX.Business.ModelCP2.Serialization.FileStreamOperation.Copy(fs, temporaryFileStream, end - start);

                            data = Encoding.UTF8.GetBytes(xmlFooter);
                            temporaryFileStream.Write(data, 0, data.Length);
                        }

                        {
                            // The container id is formatted with the current culture here, while
                            // ProcessBatch uses invariant culture for the name.
                            string testCampaignPath = Path.Combine(AppContext.Current.RepositoryPath, info.TestCampaignContainerId.ToString());
                            if (!Directory.Exists(testCampaignPath))
                            {
                                Directory.CreateDirectory(testCampaignPath);
                            }

                            {
                                string currentPath = Path.Combine(testCampaignPath, Consts.Resource30FileName);

                                ResourceList.MergeResourceListFiles(temporaryPath, currentPath);
                                // The temporary file is deleted only after a successful merge; if
                                // the merge throws, it stays and ProcessBatch records an IO error.
                                File.Delete(temporaryPath);
                            }
                        }

                    }

                }

            }


        }

        #endregion


        /// <summary>
        /// Progress payload passed as the ProgressChanged user state; a given state sets either the
        /// byte counts or the processed count, and the other fields are 0.
        /// </summary>
        internal class DownloadBatchUserState
        {
            public DownloadAndProcessStateEnum State { get; private set; }

            public long BytesRead { get; private set; }

            public long BytesTotal { get; private set; }

            public long TestSetsProcessed { get; private set; }

            public DownloadBatchUserState(DownloadAndProcessStateEnum state, long bytesRead, long bytesTotal, int testSetsProcessed)
            {
                this.State = state;
                this.BytesRead = bytesRead;
                this.BytesTotal = bytesTotal;
                this.TestSetsProcessed = testSetsProcessed;
            }
        }

    }

    /// <summary>
    /// Worker argument for one run: which batch types to fetch, the container id, the service
    /// timeout, and whether to clear existing files. onlyProcessing defaults to false, and when
    /// true the run skips all work.
    /// </summary>
    class DownloadBatchBGWArgs
    {
        private long? _testCampaignContainerId;
        private bool _deleteExisting;
        private bool _onlyProcessing = false;
        private IList<BatchType> _batchTypes;
        private int _timeout;

        /// <summary>
        /// Both types are added even when they are equal, giving a list with a duplicate entry.
        /// </summary>
        public DownloadBatchBGWArgs(BatchType batchType1, BatchType batchType2)
        {
            var listLocal = new List<BatchType>();
            listLocal.Add(batchType1);
            listLocal.Add(batchType2);
            this.BatchTypes = listLocal;
        }

        public DownloadBatchBGWArgs(BatchType batchType)
        {
            var listLocal = new List<BatchType>();
            listLocal.Add(batchType);
            this.BatchTypes = listLocal;
        }

        public long? TestCampaignContainerId
        {
            get { return _testCampaignContainerId; }
            set { _testCampaignContainerId = value; }
        }

        public bool DeleteExisting
        {
            get { return _deleteExisting; }
            set { _deleteExisting = value; }
        }

    	public bool onlyProcessing
        {
            get { return _onlyProcessing; }
            set { _onlyProcessing = value; }
        }

        public IList<BatchType> BatchTypes
        {
            get { return _batchTypes; }
            private set { this._batchTypes = value; }
        }

        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

    }

    /// <summary>
    /// Outcome of one run, shared by all processing steps. Later failures overwrite Result, the
    /// per-type counts go into DownloadedTestSets, and files that failed are added to BatchPaths.
    /// </summary>
    class BatchResult
    {
        private DownloadAndProcessBatchResultEnum _result;
        private Exception _exception;
        private IDictionary<BatchType, int> _downloadedTestSets;
        private int _corruptedTestSets;
        private int _corruptedResources;
        private IList<string> _batchPaths;
        private IList<BatchType> _batchTypes;

        public BatchResult(IEnumerable<BatchType> batchTypes)
        {
            // The types are copied into a new list, so later changes to the caller's list do not
            // affect the result.
            BatchTypes = new List<BatchType>(batchTypes);
            BatchPaths = new List<string>();
            DownloadedTestSets = new Dictionary<BatchType, int>();
        }

        public BatchResult(BatchType batchType)
        {
            BatchTypes = new List<BatchType>();
            BatchTypes.Add(batchType);
            BatchPaths = new List<string>();
            DownloadedTestSets = new Dictionary<BatchType, int>();
        }

        public DownloadAndProcessBatchResultEnum Result
        {
            get { return _result; }
            set { _result = value; }
        }

        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        public IDictionary<BatchType, int> DownloadedTestSets
        {
            get { return _downloadedTestSets; }
            set { _downloadedTestSets = value; }
        }

        public int CorruptedTestSets
        {
            get { return _corruptedTestSets; }
            set { _corruptedTestSets = value; }
        }

        public int CorruptedResources
        {
            get { return _corruptedResources; }
            set { _corruptedResources = value; }
        }

        public IList<string> BatchPaths
        {
            get { return _batchPaths; }
            private set { this._batchPaths = value; }
        }

        public IList<BatchType> BatchTypes
        {
            get { return _batchTypes; }
            private set { this._batchTypes = value; }
        }
    }
}
