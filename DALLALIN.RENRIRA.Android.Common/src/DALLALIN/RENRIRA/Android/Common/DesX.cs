/*
 * Encrypts strings with a chain of DES keys. Text is encoded as big-endian UTF-16 and zero-padded
 * to whole 8-byte blocks. Each block is encrypted in ECB mode by every key from KeyBlocks in turn,
 * and the output is uppercase hex. strDec decodes the hex, applies the keys in reverse order with
 * DES decryption, and strips trailing NUL characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 三密钥串 DES：明文按 4 个字符（UTF-16）一组成 64 位块，依次用第一、二、三密钥
    /// （各自按 4 个字符切成多把 DES 密钥）加密，结果为大写十六进制；解密按相反顺序。
    /// </summary>
    public class DesX
    {
        public string strEnc(string data, string firstKey, string secondKey, string thirdKey)
        {
            if (string.IsNullOrEmpty(data)) return string.Empty;
            var keys = KeyBlocks(firstKey, secondKey, thirdKey);
            var bytes = Encoding.BigEndianUnicode.GetBytes(data);
            // Rounds the length up to a multiple of 8; e.g. 5 characters are 10 bytes and grow to
            // 16, with 6 zero bytes added.
            Array.Resize(ref bytes, (bytes.Length + 7) / 8 * 8);
            using var des = DES.Create();
            for (int i = 0; i < bytes.Length; i += 8)
            {
                var block = bytes.AsSpan(i, 8).ToArray();
                foreach (var key in keys)
                {
                    des.Key = key;
                    block = des.EncryptEcb(block, PaddingMode.None);
                }
                block.CopyTo(bytes, i);
            }
            return Convert.ToHexString(bytes);
        }

        public string strDec(string data, string firstKey, string secondKey, string thirdKey)
        {
            if (string.IsNullOrEmpty(data)) return string.Empty;
            var keys = KeyBlocks(firstKey, secondKey, thirdKey);
            // The layers must be undone in reverse, so the last key used for encryption is applied
            // first.
            keys.Reverse();
            var bytes = Convert.FromHexString(data);
            using var des = DES.Create();
            for (int i = 0; i + 8 <= bytes.Length; i += 8)
            {
                var block = bytes.AsSpan(i, 8).ToArray();
                foreach (var key in keys)
                {
                    des.Key = key;
                    block = des.DecryptEcb(block, PaddingMode.None);
                }
                block.CopyTo(bytes, i);
            }
            return Encoding.BigEndianUnicode.GetString(bytes).TrimEnd('\0');
        }

        /// <summary>
        /// Null or empty keys are skipped. Each key's UTF-16 bytes are cut into 8-byte DES keys of
        /// 4 characters each, with a short last piece zero-filled; e.g. a 6-character key gives two
        /// keys, the second ending in 4 zero bytes.
        /// </summary>
        private static List<byte[]> KeyBlocks(params string[] keys)
        {
            var result = new List<byte[]>();
            foreach (var key in keys)
            {
                if (string.IsNullOrEmpty(key)) continue;
                var bytes = Encoding.BigEndianUnicode.GetBytes(key);
                for (int i = 0; i < bytes.Length; i += 8)
                {
                    var block = new byte[8];
                    Array.Copy(bytes, i, block, 0, Math.Min(8, bytes.Length - i));
                    result.Add(block);
                }
            }
            return result;
        }
    }
}
