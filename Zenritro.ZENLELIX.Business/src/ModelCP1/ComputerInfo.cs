/*
 * Gathers a snapshot of the host machine: environment values, volume serial numbers of the drives
 * holding the entry assembly and the system directory, the full OS name and physical memory from
 * the Visual Basic ComputerInfo helper, and up to two MAC addresses. Initialize runs four
 * independent try blocks, and each one logs its failure and lets the next run, so one failing
 * group leaves its own properties at their defaults while the later groups still fill theirs. MAC
 * selection sorts adapters by name, takes Ethernet adapters first and then other adapter types,
 * and AddMacAddress fills MAC1 and then MAC2.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Management;
using System.Xml.Serialization;
using Microsoft.VisualBasic.Devices;

namespace Zenritro.ZENLELIX.Business.ModelCP1
{
    [Serializable]
    public class ComputerInfo
    {
        #region Internal classes

        /// <summary>
        /// Orders adapters by Name with a culture-sensitive string.Compare, so which adapters
        /// become MAC1 and MAC2 does not depend on the order the system lists them in.
        /// </summary>
        internal class NetworkInterfaceComparer : IComparer<NetworkInterface>
        {
            public int Compare(NetworkInterface x, NetworkInterface y)
            {
                return string.Compare(x.Name, y.Name);
            }
        }

        #endregion Internal

        #region Properties

        public string ComputerName { get; set; }

        public string DomainName { get; set; }

        public string UserName { get; set; }

        public Version NetVersion { get; set; }

        public PlatformID OSPlatform { get; set; }

        public Version OSVersion { get; set; }

        public string OSServicePack { get; set; }

        public Int32 OSImageBites { get; set; }

        public string OSFullName { get; set; }

        public Int32 ProcessorCount { get; set; }

        public UInt64 TotalPhysicalMemory { get; set; }

        public string AppHddSerialNumber { get; set; }

        public string SysHddSerialNumber { get; set; }

        public string MAC1 { get; set; }

        public string MAC2 { get; set; }

        #endregion Properties

        #region Initialization

        #region General data

        internal virtual void Initialize()
        {
            #region General data

            try
            {
                ComputerName = Environment.MachineName;
                DomainName = Environment.UserDomainName;
                UserName = Environment.UserName;
                NetVersion = Environment.Version;
                OSPlatform = Environment.OSVersion.Platform;
                OSVersion = Environment.OSVersion.Version;
                OSServicePack = Environment.OSVersion.ServicePack;
                // IntPtr.Size is the pointer size of the running process in bytes, 4 for a 32-bit
                // process and 8 for a 64-bit one, so it reflects the process rather than the OS.
                OSImageBites = IntPtr.Size;
                ProcessorCount = Environment.ProcessorCount;
            }
            catch (Exception ex)
            {
                LogManager.Error(Strings.GeneralDataProcessingHasBeenFailed, ex);
            }

            #endregion General

            #region HDD serial numbers

            // Both lookups share one try block: if the entry assembly lookup throws,
            // SysHddSerialNumber is not set either.
            try
            {
                AppHddSerialNumber = GetHDDSerialNumber(Assembly.GetEntryAssembly().Location);
                SysHddSerialNumber = GetHDDSerialNumber(Environment.SystemDirectory);
            }
            catch (Exception ex)
            {
                LogManager.Error(Strings.HardDiskSerialNumberProcessingHasBeenFailed, ex);
            }

            #endregion HDD serial numbers

            #region Additional info

            try
            {
                Microsoft.VisualBasic.Devices.ComputerInfo computerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
                OSFullName = computerInfo.OSFullName;
                TotalPhysicalMemory = computerInfo.TotalPhysicalMemory;
            }
            catch (Exception ex)
            {
                LogManager.Error(Strings.AdditionalDataProcessingHasBeenFailed, ex);
            }

            #endregion Additional

            #region MAC addresses

            try
            {
                InitializeMACAdresses();
            }
            catch (Exception ex)
            {
                LogManager.Error(Strings.InitializeMACAdressesHasBeenFailed, ex);
            }

            #endregion MAC addresses
        }

        #endregion General

        #region HDD serial number

        /// <summary>
        /// Reduces the path to its drive and reads the WMI volume serial. Example: "C:\App\app.exe"
        /// has root "C:\", which becomes "C:" once the separators are removed, and the query is
        /// win32_logicaldisk.deviceid="C:". A disk that cannot be found or a null property value
        /// surfaces as an exception in the caller's catch.
        /// </summary>
        private static string GetHDDSerialNumber(string path)
        {
            string dirDelimiter = Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);
            string altDirDelimiter = Path.AltDirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);

            string driveName = Path.GetPathRoot(path).Replace(dirDelimiter, "").Replace(altDirDelimiter, "");

            ManagementObject disk = new ManagementObject(String.Format(CultureInfo.InvariantCulture, "win32_logicaldisk.deviceid=\"{0}\"", driveName));
            string serialNumberStr = disk.Properties["VolumeSerialNumber"].Value.ToString();
            return serialNumberStr;
        }

        #endregion HDD

        #region MAC addresses

        private void InitializeMACAdresses()
        {
            NetworkInterface[] netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            List<NetworkInterface> interfaces = new List<NetworkInterface>();
            IComparer<NetworkInterface> comparer = new NetworkInterfaceComparer();
            
            // Copy installed NICs, except of VMware NICs from array to list to sort.
            foreach (NetworkInterface netInterface in netInterfaces.Where(netInterface => netInterface.Name.IndexOf("VMware", StringComparison.InvariantCultureIgnoreCase) < 0))
            {
                interfaces.Add(netInterface);
            }
            // Sorting after the filter keeps the choice stable between runs on the same machine.
            interfaces.Sort(comparer);

            // First pass: Ethernet adapters only, so wired addresses take MAC1 and MAC2 before any
            // other type is considered.
            foreach (NetworkInterface netInterface in interfaces)
            {
                if (netInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                    continue;

                // PhysicalAddress.ToString gives hex digits without separators, such as
                // "001122AABBCC", and an empty string for an adapter with no address, which
                // AddMacAddress ignores.
                if (AddMacAddress(netInterface.GetPhysicalAddress().ToString()))
                    return; // We have filled both addresses. 
            }

            // Second pass: the remaining adapter types, excluding Ethernet (already handled),
            // loopback, tunnel and unknown; it runs only if the first pass did not fill both
            // slots.
            foreach (NetworkInterface netInterface in interfaces)
            {
                if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    continue;

                if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;

                if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    continue;

                if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Unknown)
                    continue;

                if (AddMacAddress(netInterface.GetPhysicalAddress().ToString()))
                    return; // We have filled both addresses. 
            }
        }

        /// <summary>
        /// Returns true once both slots hold a value. Trace: an empty address gives false; the
        /// first address sets MAC1 and gives false; the next sets MAC2 and gives true; later calls
        /// give true without changing anything. MAC1 and MAC2 are never cleared, so a second
        /// Initialize keeps the values already set.
        /// </summary>
        private bool AddMacAddress(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
                return false;

            if (string.IsNullOrEmpty(MAC1))
            {
                MAC1 = macAddress;
                return false;
            }

            if (string.IsNullOrEmpty(MAC2))
            {
                MAC2 = macAddress;
            }

            return true;
        }

        #endregion MAC addresses

        #endregion Initialization
    }
}
