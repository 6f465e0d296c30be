/*
 * Holds the program's shared state in a single instance reached through Current: the open test
 * set, the logged-in user, the configuration, folder paths and an estimate of server time. It also
 * relays testlet and test lifecycle events to subscribers. The instance comes from the nested
 * class's static field initializer. The static LoginUser and LogoutUser and the instance property
 * IsUserLogged all work on Current, not on the instance they are read from. Login and server time
 * both go through CreateWebServiceReference. The folder paths resolve configured names against the
 * executable's folder and fall back to fixed default names.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Business
{
    public class AppContext
    {
        public static readonly string EMPTY = string.Empty;

        /// <summary>
        /// Keys of the program's appSettings.
        /// </summary>
        public static class ID_SP
        {
            /// <summary>
            /// The string values are the literal key names; changing one changes which
            /// configuration key is meant.
            /// </summary>
            public const string LANGUAGE = "Language";
            public const string TIMEOUT_LOW = "TimeoutLow";
            public const string TIMEOUT_NORMAL = "TimeoutNormal";
            public const string TIMEOUT_HIGH = "TimeoutHigh";
            public const string DATA_SERVICE_URL = "DataServiceUrl";
            public const string REPOSITORY_FOLDER = "RepositoryFolder";
            public const string DELIVERY_FOLDER = "DeliveryFolder";
            public const string IN_PROCESS_FOLDER = "InProcessFolder";
            public const string TEST_STATIONS_FILE_NAME = "TestStationsFileName";
            public const string PC_ACCESSORIES_REPORT_FILE_NAME = "PCAccessoriesReportFileName";
            public const string BATCH_DOWNLOAD_TARGET_FOLDER = "BatchDownloadTargetFolder";
            public const string TRY_TO_LOAD_INCOMPATIBLE_TESTS = "TryToLoadIncompatibleTests";
            public const string GET_SYSTEM_WEB_PROXY = "GetSystemWebProxy";
            public const string DEFAULT_CREDENTIALS = "DefaultCredentials";
        }

        #region Singleton
        /// <summary>
        /// Keeping the instance in a nested class makes the runtime's type initializer create it
        /// exactly once per application domain, with thread safety supplied by the runtime.
        /// </summary>
        private static class NestedContext
        {
            internal static AppContext _instance = new AppContext();
        }

        /// <summary>
        /// Instances built directly are independent of Current and share none of its state.
        /// </summary>
        public AppContext()
        {
            _appConfig = new AppConfig();
        }

        public static AppContext Current
        {
            get
            {
                return NestedContext._instance;
            }
        }
        #endregion


        #region Current testSet
        private TestSet _testSet;
        #region CurrentTestSet
        /// <summary>
        /// OpenTestSet assigns this; GetMainTest reads it and throws NullReferenceException if no
        /// set was opened.
        /// </summary>
        public TestSet CurrentTestSet
        {
            get { return _testSet; }
            set { _testSet = value; }
        }
        #endregion

        #region OpenTestSet()
        /// <summary>
        /// Assigns the set before preparing its tests, so CurrentTestSet keeps the set even if
        /// preparation fails. Certification tests get a warning interval of at most five minutes
        /// and all other tests get zero.
        /// </summary>
        public bool OpenTestSet(TestSet testSet)
        {
            try
            {
                CurrentTestSet = testSet;

                foreach (var test in testSet.Tests)
                {
                    if (test.TestType == TestType.Certification)
                    {
                        var fiveMinutes = new TimeSpan(0, 5, 0);
                        // For example, a 3-minute certification gets a 3-minute warning and a
                        // 20-minute one gets 5 minutes.
                        test.WarningInterval = test.Duration > fiveMinutes ? fiveMinutes : test.Duration;
                    }
                    else
                    {
                        test.WarningInterval = new TimeSpan();
                    }
                }
                if (testSet.WindowedTest == null)
                {
                    // With no windowed test, the campaign spans the widest possible DateTime
                    // range, so every date falls inside it.
                    testSet.Campaign.DateStarted = DateTime.MinValue;
                    testSet.Campaign.DateEnded = DateTime.MaxValue;
                }
            }
            catch (CryptographicException ex)
            {
                // A CryptographicException is reported as a wrong password and returns false
                // instead of propagating.
                LogManager.Error("Invalid test set password.", ex);
                return false;
            }
            catch (Exception ex)
            {
                LogManager.Error("The test set could not be opened.", ex);
                // The bare throw keeps the original stack trace after logging.
                throw;
            }
            return true;
        }
        #endregion
        #endregion

        #region GetMainTest()
        /// <summary>
        /// Uses two passes so a certification test wins over a preliminary one whatever the order.
        /// For example, Tests [Test A, Certification B] gives B. Returns null when neither type is
        /// present.
        /// </summary>
        public Test GetMainTest()
        {
            // Find the certification test
            foreach (var test in CurrentTestSet.Tests)
            {
                if (test.TestType == TestType.Certification)
                {
                    return test;
                }
            }

            // Find the preliminary test
            foreach (var test in CurrentTestSet.Tests)
            {
                if (test.TestType == TestType.Test)
                {
                    return test;
                }
            }

            return null;
        }
        #endregion

        #region Configuration
        /// <summary>
        /// Created once in the constructor and never replaced, since there is no setter.
        /// </summary>
        private AppConfig _appConfig;
        public AppConfig Configuration
        {
            get { return _appConfig; }
        }
        #endregion

        #region CurrentUser
        private Person _currentUser;
        public Person CurrentUser
        {
            get { return _currentUser; }
            set { _currentUser = value; }
        }
        #endregion

        #region LogoutUser()
        public static void LogoutUser()
        {
            Current.CurrentUser = null;
        }
        #endregion

        #region LoginUser()
        /// <summary>
        /// The user is cleared first, so a rejected or throwing login leaves nobody logged in. The
        /// hash is sent to the service as given and stored in Person.Password.
        /// </summary>
        public static bool LoginUser(string userName, string passwordHash)
        {
            Current.CurrentUser = null;
            // No URLs are passed, so the factory receives an empty array.
            var service = CreateWebServiceReference(Current.Configuration.TimeoutNormal);
            if (service.LoginUser(userName, passwordHash))
            {
                Current.CurrentUser = new Person { Login = userName, Password = passwordHash };
                return true;
            }
            return false;
        }
        #endregion

        #region IsUserLogged
        public bool IsUserLogged
        {
            get
            {
                // Reads Current rather than this instance, and needs a non-empty Login as well as
                // a user.
                return (Current.CurrentUser != null && !String.IsNullOrEmpty(Current.CurrentUser.Login));
            }
        }
        #endregion

        #region ApplicationPath
        public string ApplicationPath
        {
            get
            {
                // Recomputed on every read from the assembly location; no value is cached.
                var location = ApplicationImage;
                var info = new FileInfo(location);
                var path = info.DirectoryName;

                return path;
            }
        }
        #endregion

        #region ApplicationImage
        public string ApplicationImage
        {
            get
            {
                // a host without an entry assembly (another application domain) gets the library's folder
                var location = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
                return location;
            }
        }


        #endregion

        #region TestStationsPath
        public string TestStationsPath
        {
            get
            {
                // Path.Combine returns the setting alone when it is rooted. For example, a setting
                // of "x.config" gives the application folder plus x.config, while an absolute path
                // is used as is. The default name applies when the setting is empty or
                // FileSystemHelper rejects it.
                return Path.Combine(ApplicationPath, String.IsNullOrEmpty(Configuration.TestStationsFileName) || !FileSystemHelper.IsPathValid(Configuration.TestStationsFileName) ? "Test.Stations.config" : Configuration.TestStationsFileName);
            }
        }
        #endregion

        #region RepositoryPath
        public string RepositoryPath
        {
            get
            {
                // Each read also tries to create the folder. A failure is only logged, so the
                // returned path may not exist.
                var repositoryFolderPath = Path.Combine(ApplicationPath, String.IsNullOrEmpty(Configuration.RepositoryFolder) || !FileSystemHelper.IsPathValid(Configuration.RepositoryFolder) ? "Repository" : Configuration.RepositoryFolder);

                //make sure that the repository folder exists
                try
                {
                    FileSystemHelper.EnsureDirectory(repositoryFolderPath, false);
                }
                catch (Exception ex)
                {
                    LogManager.Error("The repository folder could not be created.", ex);
                }
                return repositoryFolderPath;
            }
        }
        #endregion

        #region DeliveryPath
        public string DeliveryPath
        {
            get
            {
                // Uses the same fallback and create-on-read pattern as RepositoryPath.
                var deliveryFolderPath = Path.Combine(ApplicationPath, String.IsNullOrEmpty(Configuration.DeliveryFolder) || !FileSystemHelper.IsPathValid(Configuration.DeliveryFolder) ? "Delivery" : Configuration.DeliveryFolder);

                //make sure that the delivery folder exists
                try
                {
                    FileSystemHelper.EnsureDirectory(deliveryFolderPath, false);
                }
                catch (Exception ex)
                {
                    LogManager.Error("The delivery folder could not be created.", ex);
                    //ignore the error if the folder cannot be created
                }
                return deliveryFolderPath;
            }
        }

        #endregion

        public string InProcessPath
        {
            get
            {
                // Unlike the repository and delivery paths, this folder is not created here.
                return Path.Combine(ApplicationPath, String.IsNullOrEmpty(Configuration.InProcessFolder) || !FileSystemHelper.IsPathValid(Configuration.InProcessFolder) ? "InProcess" : Configuration.InProcessFolder);
            }
        }

        #region GetServerNow()
        /// <summary>
        /// Together with _stopwatch, this caches a base time. Later readings are that base plus the
        /// time elapsed since it was taken.
        /// </summary>
        private DateTime? _serverTime = null;
        private Stopwatch _stopwatch;
        public static ITestService CreateWebServiceReference(int timeout, params string[] urls)
        {
            // Wraps the timeout and URLs in a WebTestServiceFactory and lets TestManager build the
            // service from it.
            var factory = new WebTestServiceFactory(timeout, urls);
            return TestManager.CreateServiceReference(factory);
        }

        /// <summary>
        /// The first call asks the server using TimeoutLow. Any failure falls back to local time,
        /// which is then cached like a server value, so later calls extrapolate from it and never
        /// retry the server. The urls are used only on that first call. For example, if the server
        /// returns 10:00:00, a call 90 seconds later returns 10:01:30.
        /// </summary>
        public DateTime GetServerNow(params string[] urls)
        {
            DateTime t;
            if (!_serverTime.HasValue || _stopwatch == null)
            {
                // Try web service
                try
                {
                    var testManager = CreateWebServiceReference(Current.Configuration.TimeoutLow, urls);

                    // The stopwatch starts only after the reply arrives, so request latency is not
                    // added to the base time.
                    _stopwatch = new Stopwatch();
                    _serverTime = testManager.GetServerTime();
                    t = _serverTime.Value;
                    _stopwatch.Start();
                }
                catch (Exception ex)
                {
                    // Web service error => use local time
                    _stopwatch = new Stopwatch();
                    // Caching local time here means the server is not contacted again for the rest
                    // of this instance's life.
                    _serverTime = DateTime.Now;
                    t = _serverTime.Value;
                    _stopwatch.Start();
                    LogManager.Error("Could not connect to the server.", ex);
                }
            }
            else
            {
                // Elapsed accumulates across stops, so each reading continues to count from the
                // first call.
                _stopwatch.Stop();
                t = _serverTime.Value + _stopwatch.Elapsed;
                _stopwatch.Start();
            }
            return t;
        }
        #endregion

        #region Events

        public event TestletExpiredDelegate TestletExpired;
        public event TestletOpenedDelegate TestletOpened;
        public event TestletEndedDelegate TestletEnded;
        public event TestExpiredDelegate TestExpired;
        /// <summary>
        /// Each On method raises its event only when there are subscribers, writes a debug log line
        /// and passes sender and args through unchanged.
        /// </summary>
        public void OnTestletExpired(object sender, TestletExpiredEventArgs e)
        {
            if (TestletExpired != null)
            {
                LogManager.Debug("AppContext.OnTestletExpired");
                TestletExpired(sender, e);
            }
        }

        public void OnTestletOpened(object sender, TestletOpenedEventArgs e)
        {
            if (TestletOpened != null)
            {
                LogManager.Debug("AppContext.OnTestletOpened");
                TestletOpened(sender, e);
            }
        }

        public void OnTestletEnded(object sender, TestletEndedEventArgs e)
        {
            if (TestletEnded != null)
            {
                LogManager.Debug("AppContext.OnTestletEnded");
                TestletEnded(sender, e);
            }
        }

        public void OnTestExpired(object sender, TestExpiredEventArgs e)
        {
            if (TestExpired != null)
            {
                LogManager.Debug("AppContext.OnTestExpired");
                TestExpired(sender, e);
            }
        }
        #endregion
    }
}
