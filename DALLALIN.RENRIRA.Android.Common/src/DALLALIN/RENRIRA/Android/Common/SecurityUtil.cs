/*
 * Wraps BCrypt password hashing and checking, a DesUtils decrypt, and an MD5 digest of UTF-8 text.
 */
using System.Security.Cryptography;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 加解密：BCrypt（员工密码）、DES（门店配置等）、MD5（接口签名）
    /// </summary>
    public static class SecurityUtil
    {
        public static string BCryptEncrypt(string plain)
        {
            return BCrypt.Net.BCrypt.HashPassword(plain);
        }

        public static bool VerifyBCryptEncrypt(string plain, string hash)
        {
            // Null or empty input on either side counts as a mismatch and never reaches BCrypt.
            if (string.IsNullOrEmpty(plain) || string.IsNullOrEmpty(hash)) return false;
            try
            {
                return BCrypt.Net.BCrypt.Verify(plain, hash);
            }
            catch (BCrypt.Net.SaltParseException)
            {
                // A stored hash that is not in a parseable BCrypt format is reported as a mismatch
                // rather than thrown.
                return false;
            }
        }

        /// <summary>
        /// DES 解密（DesUtils 的密钥串算法，key 为第一密钥）
        /// </summary>
        public static string DesDecrypt(string key, string data)
        {
            // Arguments go to DesUtils in the order data, key, which is the reverse of this
            // method's parameters.
            return DesUtils.DecryptString(data, key);
        }

        /// <summary>
        /// MD5，32位大写十六进制
        /// </summary>
        public static string ToMD5(string str)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str ?? string.Empty)));
        }
    }
}
