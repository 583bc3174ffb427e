/*
 * Gives a string's MD5 as lowercase text by lowercasing SecurityUtil.ToMD5's result with invariant
 * culture.
 */
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    public static class Md5Utils
    {
        /// <summary>
        /// 32位小写MD5
        /// </summary>
        public static string MD5Encrypt32(string str)
        {
            return SecurityUtil.ToMD5(str).ToLowerInvariant();
        }
    }
}
