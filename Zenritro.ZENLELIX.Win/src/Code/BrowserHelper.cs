using System;
using Microsoft.Win32;
using Zenritro.ZENLELIX.Business;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Document modes of the embedded browser, as emulation version numbers.
    /// </summary>
    public enum BrowserEmulationVersion
    {
        Version10Standards = 10001
    }

    /// <summary>
    /// Document compatibility modes, as emulation version numbers.
    /// </summary>
    public static class DocumentCompatibleMode
    {
        public const int IE7 = 7000;
        public const int IE10 = 10000;
    }

    /// <summary>
    /// Emulation version numbers of the embedded browser.
    /// </summary>
    public static class IEEMULATIONVERSION
    {
        public const int IEEMULATIONVERSION7 = 7000;
    }

    /// <summary>
    /// Internet Explorer version and the document mode of the embedded browser (FEATURE_BROWSER_EMULATION).
    /// </summary>
    public static class BrowserHelper
    {
        private const string InternetExplorerKey = @"SOFTWARE\Microsoft\Internet Explorer";
        private const string BrowserEmulationKey = InternetExplorerKey + @"\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        private static int? emulationVersion;

        /// <summary>
        /// Major version of the installed Internet Explorer, 0 when there is none.
        /// </summary>
        public static int InstalledMajorVersion
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InternetExplorerKey))
                    {
                        string version = key == null ? null : Convert.ToString(key.GetValue("svcVersion") ?? key.GetValue("Version"));
                        int major;
                        if (!string.IsNullOrEmpty(version) && int.TryParse(version.Split('.')[0], out major))
                        {
                            return major;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("Cannot read the Internet Explorer version.", ex);
                }
                return 0;
            }
        }

        /// <summary>
        /// Emulation version the embedded browser of this program runs in; 7000 (IE7) when none is set.
        /// </summary>
        public static int EmulationVersion
        {
            get
            {
                if (emulationVersion == null)
                {
                    emulationVersion = DocumentCompatibleMode.IE7;
                    try
                    {
                        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BrowserEmulationKey))
                        {
                            object value = key == null ? null : key.GetValue(ProgramFileName);
                            if (value is int)
                            {
                                emulationVersion = (int)value;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("Cannot read the browser emulation version.", ex);
                    }
                }
                return emulationVersion.Value;
            }
        }

        /// <summary>
        /// Sets the emulation version of the embedded browser for this program.
        /// </summary>
        public static bool SetBrowserEmulationVersion(BrowserEmulationVersion version)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
                {
                    key.SetValue(ProgramFileName, (int)version, RegistryValueKind.DWord);
                }
                emulationVersion = (int)version;
                return true;
            }
            catch (Exception ex)
            {
                LogManager.Error("Cannot set the browser emulation version.", ex);
                return false;
            }
        }

        private static string ProgramFileName
        {
            get { return AppDomain.CurrentDomain.FriendlyName; }
        }
    }
}
