/*
 * Reports whether any network connection is available; this does not prove that a given server can
 * be reached.
 */
using System.Net.NetworkInformation;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class NetworkUtils
    {
        /// <summary>
        /// 是否有可用的网络连接
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
