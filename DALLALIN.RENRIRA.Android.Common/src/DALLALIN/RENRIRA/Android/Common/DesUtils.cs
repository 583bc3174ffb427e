/*
 * Encrypts and decrypts strings in two ways. One uses DESCryptoServiceProvider with the KEY_STR
 * key and the Keys IV, converting to and from text through SafeBase64Utils. The other is a set of
 * three-key overloads that fill any missing key with KEY_STR and delegate to DesX.strEnc and
 * DesX.strDec. Encrypt and the one-argument Decrypt return the input unchanged on any exception.
 * The three-argument Decrypt takes the IV and key as strings and lets exceptions reach the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// DES DO
    /// </summary>
    public static class DesUtils
    {

        /// <summary>
        /// The IV for Encrypt and the one-argument Decrypt.
        /// </summary>
        static byte[] Keys = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
        /// <summary>
        /// DES 加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Obsolete]
        public static string Encrypt(string data)
        {
            try
            {
                byte[] byKey;
                byte[] IV;
                // The key is the UTF-8 bytes of KEY_STR's first 8 characters. DES needs 8 bytes,
                // so this holds only for single-byte characters. A shorter string throws, and the
                // exception is caught below.
                byKey = System.Text.Encoding.UTF8.GetBytes(KEY_STR.Substring(0, 8));
                IV = Keys;
                byte[] byEnc;
                byEnc = System.Text.Encoding.UTF8.GetBytes(data);

                using (DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateEncryptor(byKey, IV), CryptoStreamMode.Write))
                        {
                            cst.Write(byEnc, 0, byEnc.Length);
                            // FlushFinalBlock writes the final padded block; the buffer is read
                            // before the streams are disposed.
                            cst.FlushFinalBlock();
                            return SafeBase64Utils.ToBase64(ms.ToArray());
                        }
                    }
                }
            }
            catch
            {
                // On any failure the output equals the input.
                return data;
            }
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Obsolete]
        public static string Decrypt(string data)
        {
            try
            {
                byte[] byKey;
                byte[] IV;
                // This key is the UTF-8 bytes of the whole KEY_STR.
                byKey = System.Text.Encoding.UTF8.GetBytes(KEY_STR);
                IV = Keys;
                byte[] byEnc;
                // Reverses the SafeBase64Utils form into standard Base64 before decoding. Invalid
                // input throws and falls to the catch, which returns the input.
                byEnc = Convert.FromBase64String(SafeBase64Utils.SafeBase64ToBase64(data));
                DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
                cst.Write(byEnc, 0, byEnc.Length);
                cst.FlushFinalBlock();
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
            catch
            {
                return data;
            }
        }


        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Obsolete]
        public static string Decrypt(string keys, string key_str, string data)
        {

            byte[] byKey;
            byte[] IV;
            // The key and IV strings are UTF-8 encoded and must each give 8 bytes for DES. There
            // is no catch, so errors from the key, the IV, the Base64 or the padding propagate.
            byKey = System.Text.Encoding.UTF8.GetBytes(key_str);
            IV = System.Text.Encoding.UTF8.GetBytes(keys);
            byte[] byEnc;
            byEnc = Convert.FromBase64String(SafeBase64Utils.SafeBase64ToBase64(data));
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
            cst.Write(byEnc, 0, byEnc.Length);
            cst.FlushFinalBlock();
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());


        }
        #region  字符串 传入三个特定秘钥 加密
        /// <summary>
        /// The default key for every overload that is not given one, and the source of the DES key
        /// in Encrypt and Decrypt.
        /// </summary>
        static string KEY_STR = "CHANGEME";
        /// <summary>
        ///  加密字符串 -- 根据默认秘钥加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string EncryptString(string data)
        {
            // All three keys are KEY_STR.
            return EncryptString(data, KEY_STR, KEY_STR, KEY_STR);
        }

        /// <summary>
        /// 加密字符串 -- 传入三个特定秘钥
        /// </summary>
        /// <param name="data"></param>
        /// <param name="firstKey"></param>
        /// <param name="secondKey"></param>
        /// <param name="thirdKey"></param>
        /// <returns></returns>
        public static string EncryptString(string data, string firstKey, string secondKey, string thirdKey)
        {
            // A new DesX is created on each call, so no state is shared between calls here.
            DesX dox = new DesX();
            return dox.strEnc(data, firstKey, secondKey, thirdKey);
        }

        /// <summary>
        /// 加密字符串 -- 传入两个特定秘钥
        /// </summary>
        /// <param name="data"></param>
        /// <param name="firstKey"></param>
        /// <param name="secondKey"></param>
        /// <returns></returns>
        public static string EncryptString(string data, string firstKey, string secondKey)
        {
            // The third key defaults to KEY_STR.
            return EncryptString(data, firstKey, secondKey, KEY_STR);
        }

        /// <summary>
        /// 加密字符串 -- 传入一个特定秘钥
        /// </summary>
        /// <param name="data"></param>
        /// <param name="firstKey"></param>
        /// <returns></returns>
        public static string EncryptString(string data, string firstKey)
        {
            // The second and third keys default to KEY_STR.
            return EncryptString(data, firstKey, KEY_STR, KEY_STR);
        }


        /// <summary>
        /// 解密字符串 -- 使用默认秘钥
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string DecryptString(string str)
        {
            // Mirrors EncryptString(data): all three keys are KEY_STR.
            return DecryptString(str, KEY_STR, KEY_STR, KEY_STR);
        }

        /// <summary>
        /// 解密字符串 -- 传入一个特定秘钥
        /// </summary>
        /// <param name="str"></param>
        /// <param name="firstKey"></param>
        /// <returns></returns>
        public static string DecryptString(string str, string firstKey)
        {
            // The second and third keys default to KEY_STR, as in the matching EncryptString.
            return DecryptString(str, firstKey, KEY_STR, KEY_STR);
        }

        /// <summary>
        /// 解密字符串 -- 传入两个特定秘钥
        /// </summary>
        /// <param name="str"></param>
        /// <param name="firstKey"></param>
        /// <param name="secondKey"></param>
        /// <returns></returns>
        public static string DecryptString(string str, string firstKey, string secondKey)
        {
            // The third key defaults to KEY_STR.
            return DecryptString(str, firstKey, secondKey, KEY_STR);
        }

        /// <summary>
        /// 解密字符串 -- 传入三个特定秘钥
        /// </summary>
        /// <param name="str"></param>
        /// <param name="firstKey"></param>
        /// <param name="secondKey"></param>
        /// <param name="thirdKey"></param>
        /// <returns></returns>
        public static string DecryptString(string str, string firstKey, string secondKey, string thirdKey)
        {
            // To decrypt, pass the keys in the same order used with EncryptString.
            DesX dox = new DesX();
            return dox.strDec(str, firstKey, secondKey, thirdKey);
        }
        #endregion

    }
}
