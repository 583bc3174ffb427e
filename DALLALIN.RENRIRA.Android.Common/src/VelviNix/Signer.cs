/*
 * Joins a sorted parameter map into k=v pairs, signs that text as an MD5 digest with the key
 * appended, and checks a received signature against the result.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    /// <summary>
    /// 网关签名：参与签名的非空字段按键排序拼成 k1=v1&amp;k2=v2，
    /// 回调/应答签名 = MD5(拼接串 + "&amp;key=" + AES秘钥)，32位小写
    /// </summary>
    public static class Signer
    {
        public static string GetSignContent(SortedDictionary<string, string> model)
        {
            return string.Join("&", model.Where(o => !string.IsNullOrEmpty(o.Value)).Select(o => $"{o.Key}={o.Value}"));
        }

        public static string Sign(SortedDictionary<string, string> model, string aesKey)
        {
            return Hasher.Md5(GetSignContent(model) + "&key=" + aesKey);
        }

        /// <summary>
        /// 验证签名，不一致时抛出 VelviNixException
        /// </summary>
        public static void CheckSign(SortedDictionary<string, string> model, string aesKey, string sign)
        {
            // The comparison ignores case, so an uppercase hex signature matches; a null or empty
            // signature always fails.
            if (string.IsNullOrEmpty(sign) || !string.Equals(Sign(model, aesKey), sign, System.StringComparison.OrdinalIgnoreCase))
            {
                throw new VelviNixException("签名验证失败");
            }
        }
    }
}
