using System;
using System.Configuration;
using System.Globalization;

namespace Zenritro.ZENLELIX.Business
{
    /// <summary>
    /// The program's settings, read from the appSettings of its configuration file; a missing key gives the default.
    /// </summary>
    public class AppConfig
    {
        /// <summary>Timeout of quick calls to the test server, in milliseconds.</summary>
        public int TimeoutLow { get { return GetInt(AppContext.ID_SP.TIMEOUT_LOW, 10000); } }

        /// <summary>Timeout of ordinary calls to the test server, in milliseconds.</summary>
        public int TimeoutNormal { get { return GetInt(AppContext.ID_SP.TIMEOUT_NORMAL, 60000); } }

        /// <summary>Timeout of downloads and uploads, in milliseconds.</summary>
        public int TimeoutHigh { get { return GetInt(AppContext.ID_SP.TIMEOUT_HIGH, 600000); } }

        /// <summary>URL of the test server's web service when the test set names none.</summary>
        public string DataServiceUrl { get { return GetString(AppContext.ID_SP.DATA_SERVICE_URL, string.Empty); } }

        public string RepositoryFolder { get { return GetString(AppContext.ID_SP.REPOSITORY_FOLDER, "Repository"); } }

        public string DeliveryFolder { get { return GetString(AppContext.ID_SP.DELIVERY_FOLDER, "Delivery"); } }

        public string InProcessFolder { get { return GetString(AppContext.ID_SP.IN_PROCESS_FOLDER, "InProcess"); } }

        public string TestStationsFileName { get { return GetString(AppContext.ID_SP.TEST_STATIONS_FILE_NAME, "Test.Stations.config"); } }

        public string PCAccessoriesReportFileName { get { return GetString(AppContext.ID_SP.PC_ACCESSORIES_REPORT_FILE_NAME, "ComputerInfo.html"); } }

        /// <summary>Folder of downloaded batches; %current_batch_download_folder% stands for the temporary folder.</summary>
        public string BatchDownloadTargetFolder { get { return GetString(AppContext.ID_SP.BATCH_DOWNLOAD_TARGET_FOLDER, "%current_batch_download_folder%"); } }

        public bool TryToLoadIncompatibleTests { get { return GetBool(AppContext.ID_SP.TRY_TO_LOAD_INCOMPATIBLE_TESTS, false); } }

        /// <summary>Use the system's web proxy for the test server.</summary>
        public bool GetSystemWebProxy { get { return GetBool(AppContext.ID_SP.GET_SYSTEM_WEB_PROXY, false); } }

        /// <summary>Send the user's default credentials to the web proxy.</summary>
        public bool DefaultCredentials { get { return GetBool(AppContext.ID_SP.DEFAULT_CREDENTIALS, false); } }

        private static string GetString(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return value ?? defaultValue;
        }

        private static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(ConfigurationManager.AppSettings[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static bool GetBool(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }
    }
}
