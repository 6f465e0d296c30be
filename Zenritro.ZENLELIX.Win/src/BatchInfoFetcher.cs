/*
 * Fetches batch information from the web service on a background thread so the caller is not
 * blocked. StartFetch packs both keys into a private argument object, the worker's DoWork handler
 * unpacks it, calls the service with the low timeout and stores the returned BatchInfo as the
 * worker's result.
 */
using System.ComponentModel;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win
{
    class BatchInfoFetcher
    {
        readonly BackgroundWorker worker;

        /// <summary>
        /// Handlers attach straight to the worker, so they get the BatchInfo in e.Result, or any
        /// service exception in e.Error.
        /// </summary>
        public event RunWorkerCompletedEventHandler Completed
        {
            add { worker.RunWorkerCompleted += value; }
            remove { worker.RunWorkerCompleted -= value; }
        }

        public BatchInfoFetcher()
        {
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = false;
            worker.DoWork += HandleWorkerDoWork;
        }

        public void StartFetch(string testkey,string studentkey)
        {
            var arg = new FetchArgs {Testkey = testkey, Studentkey = studentkey};
            // RunWorkerAsync throws if the worker is still busy, so wait for Completed before
            // fetching again.
            worker.RunWorkerAsync(arg);
        }

        private void HandleWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var arg = (FetchArgs) e.Argument;

            var client = AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutLow, new string[0]);
            BatchInfo result = client.GetBatchInfo(arg.Testkey,arg.Studentkey);
            e.Result = result;
        }

         class FetchArgs
        {
             public string Testkey { get; set; }

             public string Studentkey { get; set; }
        }
    }
}
