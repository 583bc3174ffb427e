// Stands in for the native mwrf32 RF card-reader library (P/Invoke on the device):
// no reader is attached here, so every call reports failure (non-zero / negative handle).
namespace DALLALIN.RENRIRA.Android.Common.Utils
{
    public static class Mwrf32
    {
        private const int NoDevice = -1;

        public static int rf_init(short port, int baud) => NoDevice;
        public static int rf_exit(int icdev) => NoDevice;
        public static int rf_get_status(int icdev, byte[] status) => NoDevice;
        public static int rf_beep(int icdev, int msec) => NoDevice;
        public static int rf_card(int icdev, int mode, byte[] snr) => NoDevice;
        public static int rf_halt(int icdev) => NoDevice;
        public static int rf_load_key(int icdev, int mode, int secnr, byte[] key) => NoDevice;
        public static int rf_authentication(int icdev, int mode, int secnr) => NoDevice;
        public static int rf_read(int icdev, int adr, byte[] data) => NoDevice;
        public static int rf_write(int icdev, int adr, byte[] data) => NoDevice;
        public static int rf_changeb3(int icdev, int sector, byte[] keyA, int b0, int b1, int b2, int b3, int bk, byte[] keyB) => NoDevice;

        /// <summary>
        /// 字节转十六进制字符（len 个字节写成 2*len 个 ASCII 字符）
        /// </summary>
        public static int hex_a(byte[] hex, byte[] a, int len)
        {
            var text = System.Text.Encoding.ASCII.GetBytes(Convert.ToHexString(hex, 0, len));
            Array.Copy(text, a, Math.Min(text.Length, a.Length));
            return 0;
        }
    }
}
