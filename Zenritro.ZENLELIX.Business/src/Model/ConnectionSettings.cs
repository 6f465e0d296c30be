/*
 * Holds how the program connects to the network and, for a custom proxy, the server, port and
 * credentials to use.
 */
namespace Zenritro.ZENLELIX.Business.Model
{
    public class ConnectionSettings
    {
        /// <summary>
        /// Values start at 1, so the zero default of an unset ConnectionType field matches no
        /// member.
        /// </summary>
        public enum ConnectionType
        {
            Direct = 1,
            Automatic = 2,
            CustomProxy = 3
        }

        public static readonly ConnectionType DefaultConnectionType = ConnectionType.Automatic;

        public bool IsAuthenticationNeeded = false;

        public ConnectionType _connectionType { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
    }
}
