/*
 * GZip-compresses and decompresses whole byte arrays in memory.
 */
using System.IO.Compression;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class CompressUtil
    {
        public static byte[] CompressByGZip(byte[] data)
        {
            using var output = new MemoryStream();
            // The gzip stream is disposed before ToArray, so its final block and trailer are
            // written into output first. Reading earlier would give incomplete data.
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            {
                gzip.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        public static byte[] UnCompressByGZip(byte[] data)
        {
            using var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress);
            using var output = new MemoryStream();
            input.CopyTo(output);
            return output.ToArray();
        }
    }
}
