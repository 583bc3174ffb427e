/*
 * Encrypts text with a Base64 X.509 public key, and signs text with SHA-256 and a Base64 PKCS#8
 * private key; both return Base64, and text is encoded with the named charset.
 */
using System.Security.Cryptography;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// RSA：公钥（X.509 Base64）加密，PKCS#8 私钥签名（SHA256withRSA）
    /// </summary>
    public static class RSAFromPkcs8
    {
        public static string encryptData(string data, string publicKey, string input_charset)
        {
            using var rsa = RSA.Create();
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
            // PKCS#1 v1.5 padding caps the plaintext at the key size minus 11 bytes, so with a
            // 2048-bit key more than 245 encoded bytes makes Encrypt throw.
            var bytes = rsa.Encrypt(Encoding.GetEncoding(input_charset).GetBytes(data), RSAEncryptionPadding.Pkcs1);
            return Convert.ToBase64String(bytes);
        }

        public static string sign(string content, string privateKey, string input_charset)
        {
            using var rsa = RSA.Create();
            rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKey), out _);
            var bytes = rsa.SignData(Encoding.GetEncoding(input_charset).GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Convert.ToBase64String(bytes);
        }
    }
}
