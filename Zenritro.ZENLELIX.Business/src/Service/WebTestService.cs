/*
 * Wraps a generated web-service client so callers reach the remote test service through a list of
 * endpoint URLs. The constructor fixes that list once, with repeats removed, or falls back to the
 * configured data service URL. For every call, GetTestService builds a client with the shared
 * timeout and, depending on configuration, the system proxy and default credentials. Login, test
 * lifecycle, upload and server-time calls walk the list in order, log each failure, return on the
 * first success and rethrow the last error only when every URL has failed. Download, batch-list,
 * reset and batch-info calls skip the list and always go to the configured URL; no client is kept
 * between calls, and each is disposed once its call ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.TestWebService;
using NLog;

namespace Zenritro.ZENLELIX.Business.Service
{
    public class WebTestService : ITestService
    {
        /// <summary>
        /// Endpoints tried in order by the failover methods. The constructor always leaves at least
        /// one entry, so a failover loop that runs to its end has set ex before it throws.
        /// </summary>
        private string[] _webServiceUrls;
        /// <summary>
        /// Applied to every client that GetTestService creates.
        /// </summary>
        private int _timeOut;

        public WebTestService(int timeout, params string[] urlList)
        {
            _timeOut = timeout;

            // Null, an empty array, or a single null or empty entry all count as no list; for
            // example new WebTestService(t, "") uses the configured DataServiceUrl alone.
            if (urlList == null || urlList.Length == 0 || (urlList.Length == 1 && string.IsNullOrEmpty(urlList[0])))
            {
                _timeOut = timeout;
                _webServiceUrls = new string[] { AppContext.Current.Configuration.DataServiceUrl };
            }
            else
            {
                // Drops repeats while keeping first-seen order, using case-sensitive string
                // equality: ("a", "b", "a") becomes {"a", "b"}. An empty entry among several is
                // kept here and resolves to the configured URL in GetTestService.
                var urls = new List<string>(urlList.Length);
                foreach (var url in urlList)
                {
                    if (!urls.Contains(url))
                        urls.Add(url);
                }
                _webServiceUrls = new string[urls.Count];
                urls.CopyTo(_webServiceUrls, 0);
            }
        }

        /// <summary>
        /// Builds a new client for a single call; every caller wraps it in using, so it is disposed
        /// when that call ends.
        /// </summary>
        private TestService GetTestService(string url)
        {
            var webInstance = new TestService
            {
                Timeout = _timeOut
            };

            // A null or empty url selects the configured DataServiceUrl, which is how the
            // non-failover methods, passing string.Empty, reach it.
            if (string.IsNullOrEmpty(url))
                webInstance.Url = AppContext.Current.Configuration.DataServiceUrl;
            else
                webInstance.Url = url;

            // Proxy and credential settings are read from configuration each time a client is
            // built.
            if (AppContext.Current.Configuration.GetSystemWebProxy)
            {
                webInstance.Proxy = WebRequest.GetSystemWebProxy();
            }

            if (AppContext.Current.Configuration.DefaultCredentials)
            {
                // Sets credentials on the client's current Proxy, which is the system proxy when
                // GetSystemWebProxy is also on.
                webInstance.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }

            // ServicePointManager's callback is process-wide, so this assignment, repeated on each
            // client build, governs every HTTPS connection the process makes through that manager.
            ServicePointManager.ServerCertificateValidationCallback = Validation;

            return webInstance;
        }

        /// <summary>
        /// Accepts a server certificate only when the platform reported no SSL policy errors; a
        /// name mismatch or an untrusted chain fails the request.
        /// </summary>
        private static bool Validation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public bool LoginUser(string userName, string passwordHash)
        {
            Exception ex = null;

            // Tries each URL in order; the first that answers returns its result from inside the
            // using block, which still disposes the client.
            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        return webInstance.LoginUser(userName, passwordHash);
                    }
                }
                catch (Exception e)
                {
                    // Only the latest failure is kept; earlier ones survive in the log alone.
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            // Reached only when every URL threw, so the caller sees the error from the last URL in
            // the list.
            throw ex;
        }



        public string DownloadBatch(long? testCampaignContainerId, string userName, string passwordHash)
        {
            // Goes to the configured DataServiceUrl only; a failure here is not retried on other
            // URLs.
            using (var webInstance = GetTestService(string.Empty))
            {
                return webInstance.DownloadBatch(testCampaignContainerId, userName, passwordHash);
            }
        }

        /// <summary>
        /// Webservice call
        /// </summary>
        public BatchStream DownloadBatch2(long? testCampaignContainerId, string userName, string passwordHash)
        {
            // Same single-endpoint path as DownloadBatch, but returns the service's BatchStream
            // result.
            using (var webInstance = GetTestService(string.Empty))
            {
                return webInstance.DownloadBatch2(testCampaignContainerId, userName, passwordHash);
            }
        }

        /// <summary>
        /// Webservice call
        /// </summary>
        public BatchStream DownloadTutorial()
        {
            // Takes no credentials and uses the configured URL only.
            using (var webInstance = GetTestService(string.Empty))
            {
                return webInstance.DownloadTutorial();
            }
        }

        public GetBatchListForSchoolClient_Result[] GetBatchListForSchool(long? schoolId, long? redizo)
        {
            // Both ids are nullable and are handed to the service unchanged.
            using (var webInstance = GetTestService(string.Empty))
            {
                return webInstance.GetBatchListForSchool(schoolId, redizo);
            }
        }

        public void ResetBatchDownloadTime(Guid batchId)
        {
            // No result and no failover: any error from the configured URL reaches the caller
            // directly.
            using (var webInstance = GetTestService(string.Empty))
            {
                webInstance.ResetBatchDownloadTime(batchId);
            }
        }

        public string DownloadTestSet(string userName, string passwordHash, string testKey)
        {
            // The credentials travel as given; no hashing happens here.
            using (var webInstance = GetTestService(string.Empty))
            {
                return webInstance.DownloadTestSet(userName, passwordHash, testKey);
            }
        }

        public void OpenTest(string testKey, string studentKey, long testId)
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        webInstance.OpenTest(testKey, studentKey, testId);
                    }
                    // The return sits after the using block, so the client is disposed first, and
                    // an error thrown during disposal is also caught and moves the call on to the
                    // next URL.
                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }


        public void StartTest(string testKey, string studentKey, long testId)
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        webInstance.StartTest(testKey, studentKey, testId);
                    }
                    // Same dispose-then-return pattern as OpenTest; an exception at any step sends
                    // the call to the next URL.
                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }

        public void EndTest(string testKey, string studentKey, long testId)
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        webInstance.EndTest(testKey, studentKey, testId);
                    }
                    // Same dispose-then-return pattern as OpenTest; an exception at any step sends
                    // the call to the next URL.
                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }

        public void UploadTestSet(string testKey, string studentKey, string testSet)
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        // A failure on one URL, including a timeout, sends the same test set to
                        // the next URL.
                        webInstance.UploadTestSet(testKey, studentKey, testSet);
                    }
                    // Returns only after the upload and disposal both finished without an
                    // exception.
                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }

        public DateTime GetServerTime()
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        // The time comes from whichever URL answers first, so with several
                        // endpoints successive calls can be served by different servers.
                        return webInstance.GetServerTime();
                    }
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }

        public DateTime GetServerUtcTime()
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        // Same failover as GetServerTime, calling the service's UTC operation
                        // instead.
                        return webInstance.GetServerUtcTime();
                    }
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }

        /// <summary>
        /// Same failover as OpenTest, but passes a Guid test id to the service's OpenTest2
        /// operation.
        /// </summary>
        public void OpenTest2(string testKey, string studentKey, Guid testId)
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        webInstance.OpenTest2(testKey, studentKey, testId);
                    }
                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }


        /// <summary>
        /// Same failover as StartTest, with a Guid test id.
        /// </summary>
        public void StartTest2(string testKey, string studentKey, Guid testId)
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        webInstance.StartTest2(testKey, studentKey, testId);
                    }
                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }

        /// <summary>
        /// Same failover as EndTest, with a Guid test id.
        /// </summary>
        public void EndTest2(string testKey, string studentKey, Guid testId)
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        webInstance.EndTest2(testKey, studentKey, testId);
                    }
                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }

        public void UploadTestSetByAdmin(string login, string password, string testKey, string testSet)
        {
            Exception ex = null;

            foreach (var item in _webServiceUrls)
            {
                try
                {
                    using (var webInstance = GetTestService(item))
                    {
                        // login and password go to the service as given; a failure on one URL
                        // repeats the same upload on the next.
                        webInstance.UploadTestSetByAdmin(login, password, testKey, testSet);
                    }
                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    LogManager.Error("[WEB SERVICE FAILOVER]", e);
                }
            }

            throw ex;
        }

        public ModelCP2.BatchInfo GetBatchInfo(string testkey, string studentkey)
        {
            // Returns the ModelCP2.BatchInfo from the configured URL only, with no failover.
            using (var webInstance = GetTestService(string.Empty))
            {
                return webInstance.GetBatchInfo(testkey, studentkey);
            }
        }

    }
}
