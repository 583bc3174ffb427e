/*
 * Converts between standard Base64 and its URL-safe, unpadded form.
 */
namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// URL 安全的 Base64（+ / 换成 - _，去掉结尾 =）
    /// </summary>
    public static class SafeBase64Utils
    {
        public static string ToBase64(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string SafeBase64ToBase64(string safe)
        {
            var base64 = safe.Replace('-', '+').Replace('_', '/');
            // Pads back to a multiple of four: length 6 gets two '=' and length 8 gets none.
            return base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
        }
    }
}
