/*
 * Gathers a snapshot of the host machine and records whether two external programs could be
 * started. The snapshot covers machine, domain and user names, runtime and OS versions, pointer
 * size, processor count, physical memory, volume serial numbers of the application and system
 * drives, and up to two network adapter MAC addresses. Initialize fills these properties, with
 * each group inside its own try block, so a failing source is logged and the other groups still
 * get filled. InitializeSW rebuilds the SWInfo list and tries each program. CreateHTMLReport and
 * CreatePlainReport then render the stored properties, the SWInfo results and the machine, user
 * and process environment variables; both iterate SWInfo, so InitializeSW, or some other
 * assignment of SWInfo, has to happen before either report is built.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Net.NetworkInformation;
    using System.IO;
    using System.Management;
    using System.Diagnostics;
    using System.Text;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// MAC, disc, memory, OS, .net version
    /// </summary>
    [Serializable]
    public class ComputerInfo
    {
        /// <summary>
        /// The Windows NetBIOS name or the Domain Name System (DNS) host name of the processor.
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// The network domain name associated with the current user.
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// The user name of the user that started the current thread.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets a System.Version object that describes the major, minor, build, and revision numbers of the common language runtime.
        /// </summary>
        public Version NetVersion { get; set; }

        /// <summary>
        ///  Gets an enumerated constant that identifies the operating system platform.
        /// </summary>
        public PlatformID OSPlatform { get; set; }

        /// <summary>
        ///Gets a Version object that describes the major, minor, build, and revision numbers of the operating system.
        /// </summary>
        public Version OSVersion { get; set; }

        /// <summary>
        /// Type the service pack of the operating system.
        /// </summary>
        public string OSServicePack { get; set; }

        /// <summary>
        /// bites per pointer
        /// </summary>
        public int OSImageBites { get; set; }

        /// <summary>
        /// bits per byte
        /// </summary>
        public int BitsPerByte { get; set; }

        /// <summary>
        /// Name of the computer's operating system and version (e.g. 'Microsoft Windows XP Professional x64 Edition Service Pack 2, Version 5.2.3790.131072')
        /// </summary>
        public string OSFullName { get; set; }

        /// <summary>
        /// Gets the number of processors on the current machine.
        /// </summary>
        public int ProcessorCount { get; set; }

        /// <summary>
        /// Total physical memory.
        /// </summary>
        public ulong TotalPhysicalMemory { get; set; }

        /// <summary>
        /// Volume serial number of the drive holding the entry assembly, read through WMI by
        /// GetHddSerialNumber; stays null when there is no entry assembly or the lookup throws.
        /// </summary>
        public string AppHddSerialNumber { get; set; }

        /// <summary>
        /// Volume serial number of the drive holding Environment.SystemDirectory, read the same
        /// way.
        /// </summary>
        public string SysHddSerialNumber { get; set; }

        /// <summary>
        /// First non-empty physical address accepted by AddMac, in the PhysicalAddress.ToString
        /// form of hex digits without separators, e.g. "001122334455".
        /// </summary>
        public string MAC1 { get; set; }

        /// <summary>
        /// Second accepted physical address; stays empty when only one suitable adapter is found.
        /// </summary>
        public string MAC2 { get; set; }

        /// <summary>
        /// Programs tried by InitializeSW together with their outcome; null until InitializeSW or a
        /// caller assigns it.
        /// </summary>
        public IList<SWInfo> SWInfo { get; set; }


        /// <summary>
        /// Initializes the fields - needed once the app is deserialized into memory
        /// </summary>
        public virtual void Initialize()
        {
            #region Environment

            // All environment reads share one try block, so if one of them throws, the properties
            // after it keep their previous values and only this group is logged.
            try
            {
                this.ComputerName = Environment.MachineName;
                this.DomainName = Environment.UserDomainName;
                this.UserName = Environment.UserName;
                this.NetVersion = Environment.Version;
                this.OSPlatform = Environment.OSVersion.Platform;
                this.OSVersion = Environment.OSVersion.Version;
                this.OSServicePack = Environment.OSVersion.ServicePack;
                // IntPtr.Size is the pointer size in bytes of the running process: 4 in a 32-bit
                // process and 8 in a 64-bit one, which need not match the OS.
                this.OSImageBites = IntPtr.Size;
                // 2 << 7 is 256, and the base-2 logarithm of 256 is 8, so the cast stores 8.
                this.BitsPerByte = (int)Math.Log(2 << 7, 2);
                this.ProcessorCount = Environment.ProcessorCount;
            }
            catch (Exception ex)
            {
                LogManager.Error(@"Exception during GetComputerInfoNew - Environment", ex);
            }
            #endregion

            try
            {
                // GetEntryAssembly can return null, for example when the process was not started
                // from a managed executable; AppHddSerialNumber is then left unset.
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null)
                {
                    this.AppHddSerialNumber = GetHddSerialNumber(entryAssembly.Location);
                }

                // Both drive lookups share one try block, so a failure on the application drive
                // also skips the system drive lookup.
                this.SysHddSerialNumber = GetHddSerialNumber(Environment.SystemDirectory);
            }
            catch (Exception ex)
            {
                LogManager.Error(@"Exception during GetComputerInfoNew - AppHdd/SysHdd", ex);
            }

            #region Hardware - memory/OS 

            try
            {
                // The Visual Basic ComputerInfo type supplies the full OS name and the physical
                // memory in bytes; it needs its full name because it shares this class's simple
                // name.
                Microsoft.VisualBasic.Devices.ComputerInfo ci = new Microsoft.VisualBasic.Devices.ComputerInfo();

                this.OSFullName = ci.OSFullName;
                this.TotalPhysicalMemory = ci.TotalPhysicalMemory;
            }
            catch (Exception ex)
            {
                LogManager.Error(@"Exception during GetComputerInfoNew - APP", ex);
            }

            #endregion

            try
            {
                // UpdateMacs fills only empty MAC slots, so calling Initialize again on an object
                // that already holds both addresses keeps the old ones.
                this.UpdateMacs();
            }
            catch (Exception ex)
            {
                LogManager.Error(@"Exception during GetComputerInfoNew - MAC", ex);
            }
        }

        public void InitializeSW()
        {
            try
            {
                // A fresh list is created on every call, so results from an earlier run are
                // discarded rather than added to.
                this.SWInfo = new List<SWInfo>();

                // Display names come from the resource reader, while the commands are bare
                // executable names that must be found by name at start time; both are run with
                // empty arguments.
                this.SWInfo.Add(new SWInfo(ResReader.Reader.GetString("ExecutedApp1"), "netstat.exe", string.Empty));
                this.SWInfo.Add(new SWInfo(ResReader.Reader.GetString("ExecutedApp2"), "Pifssvr.exe", string.Empty));

                // Each entry has its own try block, so one program that fails does not stop the
                // other from being tried; the exception itself is not logged, and only the
                // RunFailed text is stored.
                foreach (SWInfo info in this.SWInfo)
                {
                    try
                    {
                        this.RunSW(info);

                        // Success here means only that RunSW returned without throwing, that is,
                        // the process was started and then killed.
                        info.SuccessfulRun = true;
                        info.StatusMessage = ResReader.Reader.GetString("RunSuccessful");
                    }
                    catch (Exception)
                    {
                        info.SuccessfulRun = false;
                        info.StatusMessage = ResReader.Reader.GetString("RunFailed");
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for errors outside the per-program blocks, such as a failing
                // resource lookup; SWInfo may then hold fewer than two entries or entries that
                // were never run.
                LogManager.Error(@"Exception during GetSWInfo", ex);
            }
        }

        /// <summary>
        /// Creates HTML string out of install footprint
        /// </summary>
        /// <returns>Install footprint</returns>
        public string CreateHTMLReport()
        {
            // Builds one HTML fragment inside a div with id footprint and an inline style;
            // properties are inserted through string concatenation, so a null property renders as
            // an empty cell.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(@"<div id='footprint'>");
            sb.AppendLine(@"<style type='text/css'>#footprint{font-family:""Trebuchet MS"",courier,arial,sans-serif}</style>");
            sb.AppendLine(@"<h1>Report</h1>");

            sb.AppendLine(@"<table border='0' cellpadding='3' cellspacing='2' width='100%'>");
            sb.AppendLine(@"<caption><h2>Version / Time</h2></caption>");
            sb.AppendLine(@"<thead>");
            sb.AppendLine(@"<tr><th align='left'>Key</th><th align='left'>Value</th></tr>");
            sb.AppendLine(@"</thead>");
            sb.AppendLine(@"<tbody>");
            sb.AppendLine(@"<tbody><tr><td>ComputerName</td><td>" + this.ComputerName + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>DomainName</td><td>" + this.DomainName + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>UserName</td><td>" + this.UserName + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>NetVersion</td><td>" + this.NetVersion + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>OSPlatform</td><td>" + this.OSPlatform + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>OSVersion</td><td>" + this.OSVersion + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>OSImageBites</td><td>" + this.OSImageBites + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>BitsPerByte</td><td>" + this.BitsPerByte + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>OSFullName</td><td>" + this.OSFullName + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>ProcessorCount</td><td>" + this.ProcessorCount + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>TotalPhysicalMemory</td><td>" + this.TotalPhysicalMemory + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>AppHddSerialNumber</td><td>" + this.AppHddSerialNumber + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>SysHddSerialNumber</td><td>" + this.SysHddSerialNumber + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>MAC1</td><td>" + this.MAC1 + @"</td></tr>");
            sb.AppendLine(@"<tbody><tr><td>MAC2</td><td>" + this.MAC2 + @"</td></tr>");
            sb.AppendLine(@"</tbody></table>");

            sb.AppendLine(@"<table border='0' cellpadding='3' cellspacing='2' width='100%'><caption><h2>SW Execution</h2></caption><thead><tr><th>App</th><th>Status</th></tr></thead><tbody>");
            // Throws NullReferenceException if SWInfo was never assigned, because foreach cannot
            // enumerate a null collection.
            foreach (SWInfo info in this.SWInfo)
            {
                sb.AppendLine(@"<tbody><tr><td>" + info.Name + @"</td><td>" + info.StatusMessage + @"</td></tr>");
            }

            sb.AppendLine(@"<tr><td colspan='2'>&nbsp;</td></tr>");
            sb.AppendLine(@"<tr><td colspan='2'><hr/></td></tr>");
            sb.AppendLine(@"<tr><td colspan='2'>&nbsp;</td></tr>");
            // The three environment sections continue as rows of the table opened for the SW
            // results. In each section, the keys come from the chosen scope, but each value is
            // fetched with the one-argument GetEnvironmentVariable, which reads the current
            // process environment.
            sb.AppendLine(@"<tr><td colspan='2'><h2>Environment Variables (Machine):</h2></td></tr>");
            {
                // On Windows the Machine and User scopes are read from the registry, while Process
                // is the current process block.
                IDictionary environmentVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Machine);
                foreach (string key in environmentVariables.Keys)
                {
                    // AppendFormat adds no line break, so all rows of a section end up on one line
                    // of the HTML source; browsers still render them as separate rows.
                    sb.AppendFormat(@"<tr><td>{0}</td><td>{1}</td></tr>", key, Environment.GetEnvironmentVariable(key));
                }

                sb.AppendLine(@"<tr><td colspan='2'>&nbsp;</td></tr>");

                sb.AppendLine(@"<tr><td colspan='2'><h2>Environment Variables (User):</h2></td></tr>");
                {
                    IDictionary envVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.User);
                    foreach (string key in envVariables.Keys)
                    {
                        sb.AppendFormat(@"<tr><td>{0}</td><td>{1}</td></tr>", key, Environment.GetEnvironmentVariable(key));
                    }

                    sb.AppendLine(@"<tr><td colspan='2'>&nbsp;</td></tr>");

                    sb.AppendLine(@"<tr><td colspan='2'><h2>Environment Variables (Process):</h2></td></tr>");
                    {
                        IDictionary envVariables1 = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Process);
                        foreach (string key in envVariables1.Keys)
                        {
                            sb.AppendFormat(@"<tr><td>{0}</td><td>{1}</td></tr>", key, Environment.GetEnvironmentVariable(key));
                        }

                        sb.AppendLine(@"</tbody>");
                        sb.AppendLine(@"</table>");
                        sb.AppendLine(@"</div>");

                        // The nested braces only scope the dictionaries, so the method's single
                        // return sits inside the innermost block.
                        string report = sb.ToString();
                        return report;
                    }
                }
            }
        }

        /// <summary>
        /// Creates nice string out of install footprint
        /// </summary>
        /// <returns>Install footprint</returns>
        public string CreatePlainReport()
        {
            // Renders the same data as CreateHTMLReport as plain text, with every key padded with
            // spaces to one common column.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine(@"VERSION");
            // In a verbatim string, @"\r\n" is the four characters backslash, r, backslash, n, so
            // each line ends with that text before the real line break that AppendLine adds.
            sb.AppendLine(@"ComputerName             " + this.ComputerName + @"\r\n");
            sb.AppendLine(@"DomainName               " + this.DomainName + @"\r\n");
            sb.AppendLine(@"UserName                 " + this.UserName + @"\r\n");
            sb.AppendLine(@"NetVersion               " + this.NetVersion + @"\r\n");
            sb.AppendLine(@"OSPlatform               " + this.OSPlatform + @"\r\n");
            sb.AppendLine(@"OSVersion                " + this.OSVersion + @"\r\n");
            sb.AppendLine(@"OSImageBites             " + this.OSImageBites + @"\r\n");
            sb.AppendLine(@"BitsPerByte              " + this.BitsPerByte + @"\r\n");
            sb.AppendLine(@"OSFullName               " + this.OSFullName + @"\r\n");
            sb.AppendLine(@"ProcessorCount           " + this.ProcessorCount + @"\r\n");
            sb.AppendLine(@"TotalPhysicalMemory      " + this.TotalPhysicalMemory + @"\r\n");
            sb.AppendLine(@"AppHddSerialNumber       " + this.AppHddSerialNumber + @"\r\n");
            sb.AppendLine(@"SysHddSerialNumber       " + this.SysHddSerialNumber + @"\r\n");
            sb.AppendLine(@"MAC1                     " + this.MAC1 + @"\r\n");
            sb.AppendLine(@"MAC2                     " + this.MAC2 + @"\r\n");
            sb.AppendLine();
            sb.AppendLine(@"SW EXECUTION");
            // As in the HTML report, SWInfo must already be assigned when this loop runs.
            foreach (SWInfo appInfo in this.SWInfo)
            {
                sb.AppendLine(appInfo.Name + @" --- " + appInfo.StatusMessage + @"\r\n"); ;
            }

            sb.AppendLine();
            sb.AppendLine(@"--------------------------------------------------------");
            sb.AppendLine();
            sb.AppendLine(@"Environment Variables (Machine):");
            {
                IDictionary environmentVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Machine);
                foreach (string key in environmentVariables.Keys)
                {
                    // AppendFormat adds no line break, so all variables of one scope follow each
                    // other on one line, separated only by the two leading spaces; as in the HTML
                    // report, values come from the process environment.
                    sb.AppendFormat(@"  {0} = {1}", key, Environment.GetEnvironmentVariable(key));
                }

                sb.AppendLine();

                sb.AppendLine(@"Environment Variables (User):");
                {
                    IDictionary envVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.User);
                    foreach (string key in envVariables.Keys)
                    {
                        sb.AppendFormat(@"  {0} = {1}", key, Environment.GetEnvironmentVariable(key));
                    }

                    sb.AppendLine();

                    sb.AppendLine(@"Environment Variables (Process):");
                    {
                        IDictionary envVariables1 = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Process);
                        foreach (string key in envVariables1.Keys)
                        {
                            sb.AppendFormat(@"  {0} = {1}", key, Environment.GetEnvironmentVariable(key));
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the HDD Serial Number of the HDD where the path is
        /// </summary>
        /// <param name="fi">The file or folder</param>
        /// <returns>HDD Serial Number</returns>
        private static string GetHddSerialNumber(string fi)
        {
            // Path.GetPathRoot turns "C:\Program Files\App\app.exe" into "C:\", and removing both
            // separator characters leaves "C:", the form Win32_LogicalDisk uses for DeviceID; any
            // exception here propagates to Initialize, which logs it.
            string driveLetter = Path.GetPathRoot(fi).Replace(new string(Path.DirectorySeparatorChar, 1), "").Replace(new string(Path.AltDirectorySeparatorChar, 1), "");
            // Addresses the single Win32_LogicalDisk instance whose DeviceID equals the drive
            // string, for example win32_logicaldisk.deviceid="C:".
            ManagementObject disk = new ManagementObject(string.Format("win32_logicaldisk.deviceid=\"{0}\"", driveLetter));
            // VolumeSerialNumber is the serial number of the file system volume rather than a
            // hardware serial of the disk; ToString throws if the property value is null.
            string serial = disk.Properties["VolumeSerialNumber"].Value.ToString();
            return serial;
        }

        /// <summary>
        /// Picks up to two MAC addresses in a repeatable order. Adapters whose name contains
        /// "Microsoft" in any case are dropped and the rest are sorted by name. Ethernet adapters
        /// are tried first; only if fewer than two addresses were found are other types tried,
        /// excluding loopback, tunnel and unknown. For example, with one Ethernet and one wireless
        /// adapter, the Ethernet address goes to MAC1 and AddMac returns false, so the second loop
        /// puts the wireless address into MAC2 and returns.
        /// </summary>
        private void UpdateMacs()
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            List<NetworkInterface> shortInterfaces = new List<NetworkInterface>();
            IComparer<NetworkInterface> cmp = new NetworkInterfaceComparer();

            foreach (NetworkInterface e in interfaces)
            {
                if (e.Name.IndexOf(@"Microsoft", StringComparison.InvariantCultureIgnoreCase) < 0)
                {
                    shortInterfaces.Add(e);
                }
            }

            // Sorting by name makes the choice independent of the order in which the OS lists
            // adapters, as long as the adapter names stay the same.
            shortInterfaces.Sort(cmp);

            foreach (NetworkInterface inter in shortInterfaces)
            {
                // AddMac returns true only once both slots are filled, which ends the method; an
                // empty address is skipped without using a slot.
                if ((inter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    && this.AddMac(inter.GetPhysicalAddress().ToString()))
                {
                    return;
                }
            }

            foreach (NetworkInterface inter in shortInterfaces)
            {
                if (inter.NetworkInterfaceType != NetworkInterfaceType.Ethernet
                    && inter.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && inter.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                    && inter.NetworkInterfaceType != NetworkInterfaceType.Unknown
                    && this.AddMac(inter.GetPhysicalAddress().ToString()))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Orders adapters by Name using string.Compare with the current culture and case-sensitive
        /// rules, so the order can differ between cultures.
        /// </summary>
        internal class NetworkInterfaceComparer : IComparer<NetworkInterface>
        {
            public int Compare(NetworkInterface x, NetworkInterface y)
            {
                return string.Compare(x.Name, y.Name);
            }
        }

        /// <summary>
        /// Fills MAC1, then MAC2, and tells the caller whether to stop. A null or empty address
        /// returns false and changes nothing. The first address goes into MAC1 and returns false so
        /// the search continues. The next goes into MAC2 and returns true. Once both are set, any
        /// further non-empty address returns true without overwriting either slot.
        /// </summary>
        private bool AddMac(string mac)
        {
            if (string.IsNullOrEmpty(mac))
            {
                return false;
            }

            if (string.IsNullOrEmpty(this.MAC1))
            {
                this.MAC1 = mac;
                return false;
            }

            if (string.IsNullOrEmpty(this.MAC2))
            {
                this.MAC2 = mac;
            }

            return true;
        }

        /// <summary>
        /// Asks for no window, starts the program and kills it right away; its output and exit code
        /// are not examined, and any exception from starting or killing it becomes a failed run in
        /// InitializeSW.
        /// </summary>
        private void RunSW(SWInfo info)
        {
            var startInfo = new ProcessStartInfo(info.Command, info.Arguments);
            startInfo.CreateNoWindow = true;

            using (var process = Process.Start(startInfo))
            {
                process.Kill();
            }
        }
    }
}
