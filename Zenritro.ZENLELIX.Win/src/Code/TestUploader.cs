using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Sends the finished test sets of the delivery folder that are not sent yet to the test server on a
    /// BackgroundWorker and marks them Sent. ProgressChanged handlers get a TestUploadState, Completed handlers
    /// the number of test sets sent. It signs in as the logged user, else as the school whose batch was fetched last.
    /// </summary>
    class TestUploader
    {
        public const string LastFetchedUserLoginKey = "CONFIGFILE-LAST-FETCHED-USER-LOGIN";

        readonly BackgroundWorker worker;

        public event ProgressChangedEventHandler ProgressChanged
        {
            add { worker.ProgressChanged += value; }
            remove { worker.ProgressChanged -= value; }
        }

        public event RunWorkerCompletedEventHandler Completed
        {
            add { worker.RunWorkerCompleted += value; }
            remove { worker.RunWorkerCompleted -= value; }
        }

        public TestUploader()
        {
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += HandleWorkerDoWork;
        }

        public void DoWorkAsync()
        {
            worker.RunWorkerAsync();
        }

        private void HandleWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            worker.ReportProgress(0, new TestUploadState(TestUploadStateEnum.CollectingTests, 0, 0, 0));

            var testSets = new List<DataXmlHeader>();
            foreach (DataXmlHeader header in TestSetUtil.CreateList(AppContext.Current.DeliveryPath, true, false))
            {
                if (header.DeliveryState != TestSetDeliveryState.Sent)
                    testSets.Add(header);
            }

            string login = AppContext.Current.IsUserLogged ? AppContext.Current.CurrentUser.Login : ConfigurationManager.AppSettings[LastFetchedUserLoginKey];
            if (testSets.Count == 0 || string.IsNullOrEmpty(login))
            {
                worker.ReportProgress(0, new TestUploadState(TestUploadStateEnum.NoTests, 0, 0, 0));
                e.Result = 0;
                return;
            }
            string password = AppContext.Current.IsUserLogged
                ? AppContext.Current.CurrentUser.Password
                : Encryption.HashString(StringHelper.ReverseString(login), Encryption.HashAlgorithmType.MD5);

            var service = AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutHigh);
            int sent = 0;
            for (int i = 0; i < testSets.Count; i++)
            {
                worker.ReportProgress(0, new TestUploadState(TestUploadStateEnum.Sending, i + 1, sent, testSets.Count));
                try
                {
                    service.UploadTestSetByAdmin(login, password, testSets[i].TestKey, File.ReadAllText(testSets[i].FileName));
                    TestSetUtil.ResetTestSet(testSets[i].FileName, TestSetDeliveryState.Sent, string.Empty, ReflectionSerializationFormat.Test);
                    sent++;
                }
                catch (Exception ex)
                {
                    LogManager.ErrorFormat(ex, "Test key: {0}", testSets[i].TestKey);
                }
            }
            worker.ReportProgress(0, new TestUploadState(TestUploadStateEnum.Sent, testSets.Count, sent, testSets.Count));
            e.Result = sent;
        }
    }
}
