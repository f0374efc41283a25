// Stand-in for the System.Management members FormHW.IsNetworkConnected uses, compiled into
// SelnoMex in place of the framework's (Mono's ManagementObjectSearcher.Get() throws
// NotImplementedException). It answers the one WMI query the program makes from this machine's
// network interfaces.
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace System.Management
{
    /// <summary>Runs the query "SELECT NetConnectionStatus FROM Win32_NetworkAdapter".</summary>
    public class ManagementObjectSearcher : IDisposable
    {
        const string NetworkAdapterQuery = "SELECT NetConnectionStatus FROM Win32_NetworkAdapter";

        readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// One object per network interface of this machine (loopback included), with
        /// NetConnectionStatus 2 (Connected) when the interface is up and 7 (Media disconnected)
        /// otherwise. Any other query throws NotSupportedException.
        /// </summary>
        public IEnumerable<ManagementObject> Get()
        {
            string normalized = string.Join(" ", (query ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            if (!string.Equals(normalized, NetworkAdapterQuery, StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Query not supported by the System.Management stand-in: " + query);

            List<ManagementObject> result = new List<ManagementObject>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Mono on Linux reports lo as Unknown (its /sys operstate is "unknown"), not Up,
                // so an Unknown loopback counts as up: on CI lo may be the only live interface.
                bool up = nic.OperationalStatus == OperationalStatus.Up
                    || (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        && nic.OperationalStatus == OperationalStatus.Unknown);
                result.Add(new ManagementObject(up ? 2 : 7));
            }
            return result;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>One Win32_NetworkAdapter row; only NetConnectionStatus is known.</summary>
    public class ManagementObject
    {
        readonly ushort netConnectionStatus;

        internal ManagementObject(int status)
        {
            netConnectionStatus = (ushort)status;
        }

        /// <summary>The NetConnectionStatus value (a UInt16, as WMI gives it); null for any other property.</summary>
        public object this[string propertyName]
        {
            get
            {
                if (string.Equals(propertyName, "NetConnectionStatus", StringComparison.OrdinalIgnoreCase))
                    return netConnectionStatus;
                return null;
            }
        }
    }
}
