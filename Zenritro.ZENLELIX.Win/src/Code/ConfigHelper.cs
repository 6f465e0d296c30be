using System.Configuration;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Writes the program's configuration file.
    /// </summary>
    static class ConfigHelper
    {
        /// <summary>
        /// Adds (or replaces) an appSettings key in the configuration and saves it.
        /// </summary>
        public static void AddAppSetting(Configuration config, string key, string value)
        {
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
