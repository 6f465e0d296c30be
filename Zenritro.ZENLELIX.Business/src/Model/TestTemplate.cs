using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenritro.ZENLELIX.Business.Model
{
    /// <summary>
    /// Test definition template
    /// </summary>
    public class TestTemplate
    {
        #region [ Properties ]

        /// <summary>
        /// Template Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Category
        /// </summary>
        public QuestionCategory Category { get; set; }


        /// <summary>
        /// Test Type
        /// </summary>
        public TestType Type { get; set; }

        #endregion
    }

    /// <summary>
    /// Information about the computer on which the test is being completed.
    /// </summary>
    public class ComputerInfo
    {
        #region [ Comparer ]
        /// <summary>
        /// Network interface comparer by interface name.
        /// </summary>
        internal class NetworkInterfaceComparer : IComparer<System.Net.NetworkInformation.NetworkInterface>
        {
            /// <summary>
            /// Compares interfaces by name.
            /// </summary>
            /// <param name="x">First compared inreface.</param>
            /// <param name="y">Second compared interface.</param>
            /// <returns>-1>, 0 or 1.</returns>
            public int Compare(
                System.Net.NetworkInformation.NetworkInterface x,
                System.Net.NetworkInformation.NetworkInterface y)
            {
                return string.Compare(x.Name, y.Name);
            }
        }
        #endregion [ Comparer ]

        #region [ Properties ]
        #region [ Operating System ]
        /// <summary>
        /// Logical name of the computer.
        /// </summary>
        public string ComputerName { get; internal set; }

        /// <summary>
        /// Computer network domain name.
        /// </summary>
        public string DomainName { get; internal set; }

        /// <summary>
        /// Name of the user logged in the system while training/testing in progress.
        /// </summary>
        public string UserName { get; internal set; }

        /// <summary>
        /// Version of .NET that currently executes the Test application.
        /// </summary>
        public Version NetVersion { get; internal set; }

        /// <summary>
        /// Operating system platform identifier.
        /// </summary>
        public PlatformID OSPlatform { get; internal set; }

        /// <summary>
        /// Operating system version.
        /// </summary>
        public Version OSVersion { get; internal set; }

        /// <summary>
        /// Operating system service pack.
        /// </summary>
        public string OSServicePack { get; internal set; }

        /// <summary>
        /// Size of a pointer in the running process.
        /// </summary>
        /// <remarks>
        /// Returns 4 for a 32-bit process or 8 for a 64-bit process.
        /// Note: Does not indicate OS bitness.
        /// </remarks>
        public int OSImageBites { get; internal set; }

        /// <summary>
        /// Operating system full name.
        /// </summary>
        public string OSFullName { get; internal set; }

        /// <summary>
        /// Number of logical processors.
        /// </summary>
        public int ProcessorCount { get; internal set; }

        /// <summary>
        /// Amount of the installed phyisical memory in bites.
        /// </summary>
        public ulong TotalPhysicalMemory { get; internal set; }

        /// <summary>
        /// Serial number of the disk holding application.
        /// </summary>
        /// <remarks>
        /// The homogenity of this information is expected.
        /// </remarks>
        public string AppHddSerialNumber { get; internal set; }

        /// <summary>
        /// Serial number of the disk holding operating system.
        /// </summary>
        public string SysHddSerialNumber { get; internal set; }

        /// <summary>
        /// MAC address of the computer first active network interface.
        /// </summary>
        public string MAC1 { get; internal set; }

        /// <summary>
        /// MAC address of the computer second active network interface.
        /// </summary>
        public string MAC2 { get; internal set; }
        #endregion [ Operating System ]

        #region [ Initialize ]
        /// <summary>
        /// Retrieves information from operating system
        /// </summary>
        internal virtual void Initialize()
        {
            #region [ .Net information ]
            // .Net Environment information

            try
            {
                this.ComputerName = System.Environment.MachineName;
                this.DomainName = System.Environment.UserDomainName;
                this.UserName = System.Environment.UserName;
                this.NetVersion = System.Environment.Version;
                this.OSPlatform = System.Environment.OSVersion.Platform;
                this.OSVersion = System.Environment.OSVersion.Version;
                this.OSServicePack = System.Environment.OSVersion.ServicePack;
                this.OSImageBites = IntPtr.Size;
                this.ProcessorCount = System.Environment.ProcessorCount;
            }
            catch (Exception ex)
            {
                LogManager.Error(NameResolver.ReturnString("Zenritro.ZENLELIX.Business.Model.ComputerInfo.Initialize().LogMsg1"), ex);
            }
            #endregion [ .Net information ]

            #region [ HDD information ]
            try
            {
                this.AppHddSerialNumber = GetDiskSerial(System.Reflection.Assembly.GetEntryAssembly().Location);
                this.SysHddSerialNumber = GetDiskSerial(System.Environment.SystemDirectory);
            }
            catch (Exception ex)
            {
                LogManager.Error(NameResolver.ReturnString("Zenritro.ZENLELIX.Business.Model.ComputerInfo.Initialize().LogMsg2"), ex);
            }
            #endregion [ HDD information ]

            #region [ VB COM ]
            // VB COM  runtime library information
            try
            {
                var vbComputerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();

                this.OSFullName = vbComputerInfo.OSFullName;
                this.TotalPhysicalMemory = vbComputerInfo.TotalPhysicalMemory;
            }
            catch (Exception ex)
            {
                LogManager.Error(NameResolver.ReturnString("Zenritro.ZENLELIX.Business.Model.ComputerInfo.Initialize().LogMsg3"), ex);
            }
            #endregion [ VB COM ]

            #region [ MAC Address ]
            try
            {
                InitializeMACAddress();
            }
            catch (Exception ex)
            {
                LogManager.Error(NameResolver.ReturnString("Zenritro.ZENLELIX.Business.Model.ComputerInfo.Initialize().LogMsg4"), ex);
            }
            #endregion [ MAC Address ]
        }

        /// <summary>
        /// Retrives disk's so called serial number by path to any file on the disk.
        /// </summary>
        /// <param name="path">Path to a file.</param>
        /// <returns>Disk's serial number.</returns>
        /// <exception cref="ArgumentException">Invalid path information (directory).</exception>
        private static string GetDiskSerial(string path)
        {
            var deviceId = System.IO.Path.GetPathRoot(path)
                .Replace(new string(System.IO.Path.DirectorySeparatorChar, 1), "")
                .Replace(new string(System.IO.Path.AltDirectorySeparatorChar, 1), "");

            var management = new System.Management.ManagementObject(string.Format(NameResolver.ReturnString("Zenritro.ZENLELIX.Business.Model.ComputerInfo.GetDiskSerial().ResString1"), deviceId));

            var serial = management.Properties["VolumeSerialNumber"].Value.ToString();

            return serial;
        }

        /// <summary>
        /// Retrieves MAC adresses of first two active (non virtual) network interfaces in the computer.
        /// </summary>
        private void InitializeMACAddress()
        {
            var interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

            var validInterfaces = new List<System.Net.NetworkInformation.NetworkInterface>();
            var networkInterfaceComparer = new ComputerInfo.NetworkInterfaceComparer();

            // Select only non-virtual interfaces from a list of all interfaces
            foreach (var interfaceItem in interfaces)
            {
                if (interfaceItem.Name.IndexOf(NameResolver.ReturnString("Zenritro.ZENLELIX.Business.Model.ComputerInfo.InitializeMACAddress().ResString1"),
                    StringComparison.InvariantCultureIgnoreCase) >= 0)
                    continue;

                validInterfaces.Add(interfaceItem);
            }

            // Sort the interfaces by name
            validInterfaces.Sort(networkInterfaceComparer);

            // Gather two interface MAC addresses according to the priority and preferences
            foreach (var interfaceItem in validInterfaces)
            {
                // Priority given to Ethernet
                if (interfaceItem.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                {
                    if (this.TrySelectMacAddress(interfaceItem.GetPhysicalAddress().ToString()))
                        return;
                }
            }

            foreach (var interfaceItem in validInterfaces)
            {
                // Non-virtual, non-ethernet interfaces
                if (interfaceItem.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Ethernet &&
                    interfaceItem.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback &&
                    interfaceItem.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel &&
                    interfaceItem.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Unknown)
                {
                    if (this.TrySelectMacAddress(interfaceItem.GetPhysicalAddress().ToString()))
                        return;
                }
            }
        }

        /// <summary>
        /// Assign MAC address to the prioritized free field.
        /// </summary>
        /// <param name="macAddress">MAC address of an active network interface in the system.</param>
        /// <returns>True if both fields contain MAC addresses, false otherwise.</returns>
        private bool TrySelectMacAddress(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress)) return false;

            if (string.IsNullOrEmpty(this.MAC1))
            {
                this.MAC1 = macAddress;
                return false;
            }

            if (string.IsNullOrEmpty(this.MAC2))
                this.MAC2 = macAddress;

            return true;
        }
        #endregion [ Initialize ]
        #endregion [ Properties ]
    }
}
