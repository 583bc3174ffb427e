/*
 * Turns hex text into bytes after deleting spaces; other separators or an odd digit count make
 * Convert.FromHexString throw.
 */
namespace DALLALIN.RENRIRA.Android.Common.Utils
{
    /// <summary>
    /// 十六进制文本转字节（密钥/数据块）
    /// </summary>
    public class AesParser
    {
        public byte[] ParseKey(string hexKey)
        {
            return ParseHexString(hexKey);
        }

        public byte[] ParseHexString(string hex)
        {
            return Convert.FromHexString(hex.Replace(" ", string.Empty));
        }
    }
}
