/*
 * Builds 24-character lowercase hex ids from 12 bytes: big-endian Unix seconds, then five random
 * bytes fixed for the process, then a shared counter that starts at a random value and is advanced
 * atomically on each call.
 */
using System.Security.Cryptography;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 12字节唯一Id（4字节秒级时间戳 + 5字节进程随机数 + 3字节计数），24位十六进制
    /// </summary>
    public static class ObjectId
    {
        private static readonly byte[] _random = RandomNumberGenerator.GetBytes(5);
        private static int _counter = RandomNumberGenerator.GetInt32(0x1000000);

        public static string GenerateNewStringId()
        {
            var bytes = new byte[12];
            var seconds = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Only the low 24 bits are kept, so the counter wraps: an incremented value of
            // 0x1000000 yields 0.
            var counter = Interlocked.Increment(ref _counter) & 0xFFFFFF;
            bytes[0] = (byte)(seconds >> 24);
            bytes[1] = (byte)(seconds >> 16);
            bytes[2] = (byte)(seconds >> 8);
            bytes[3] = (byte)seconds;
            Array.Copy(_random, 0, bytes, 4, 5);
            bytes[9] = (byte)(counter >> 16);
            bytes[10] = (byte)(counter >> 8);
            bytes[11] = (byte)counter;
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
