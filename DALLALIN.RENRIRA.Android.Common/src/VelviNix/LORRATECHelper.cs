/*
 * Supplies a fixed timeout constant and MD5 helpers that turn bytes or UTF-8 text into a
 * 32-character lowercase hex digest.
 */
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VelviNix
{
    static class ConfigHelper
    {
        public static int LORRATECTimeOut => 20;
    }

    class Hasher
    {
        public static string Md5(byte[] bytes)
        {
            var data3 = MD5.Create().ComputeHash(bytes);
            var sBuilder = new StringBuilder();
            // Each of the 16 hash bytes becomes two hex digits, so 0x0A gives "0a".
            for (var i = 0; i < data3.Length; i++)
            {
                sBuilder.Append(data3[i].ToString("x2"));
            }
            return sBuilder.ToString().ToLower();
        }

        public static string Md5(string str)
        {
            return Md5(Encoding.UTF8.GetBytes(str));
        }
    }
}
