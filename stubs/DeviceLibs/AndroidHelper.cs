// Stands in for the Android device-id helper (Build/Settings.Secure/WifiManager on the device):
// answers from this machine (host name, a NIC MAC address, the local IPv4 address) and, as on the device each app
// install has its own id, an id stable for the machine and the app's app-data folder.
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class AndroidHelper
    {
        public static string GetDeviceName() => Environment.MachineName;

        /// <summary>
        /// 稳定的设备Id（16位十六进制，取自 machine-id 或主机名，及应用数据目录：同一台机器上的各个应用各有其Id）
        /// </summary>
        public static string GetDeviceId()
        {
            var source = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            source += "|" + Microsoft.Maui.Storage.FileSystem.AppDataDirectory;
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source)), 0, 8).ToLowerInvariant();
        }

        public static string GetMacAddress()
        {
            var bytes = Interfaces().Select(n => n.GetPhysicalAddress().GetAddressBytes()).FirstOrDefault(b => b.Length == 6);
            return bytes == null ? "00:00:00:00:00:00" : string.Join(":", bytes.Select(b => b.ToString("X2")));
        }

        public static string GetIPAddress()
        {
            var address = Interfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address?.ToString() ?? "127.0.0.1";
        }

        private static IEnumerable<NetworkInterface> Interfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }
    }
}
