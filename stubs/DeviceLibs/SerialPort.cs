// Stands in for the Android serial-port library (SerialPort, SerialPortExtension, SerialPortEventArgs):
// there is no serial device here, so SerialPort reports no device (the constructor throws). SerialPortExtension
// opens only the port the stand-in scale (SerialScale) hangs on; that scale answers as a 顶尖PS1X does.
namespace DALLALIN.RENRIRA.Android.Common
{
    public class SerialPort : IDisposable
    {
        public SerialPort(string device, int baudrate) : this(device, baudrate, false, null)
        {
        }

        /// <summary>
        /// This throws for every device, present or not, whereas the real library opens a device
        /// that exists.
        /// </summary>
        public SerialPort(string device, int baudrate, bool flags, object listener)
        {
            throw new IOException($"串口设备不存在:{device}");
        }

        public bool IsOpen { get; private set; }

        public void Write(string text)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(text);
            Write(bytes, bytes.Length);
        }

        public void Write(byte[] data, int count)
        {
            if (!IsOpen) throw new IOException("串口未打开");
        }

        public void Close() => IsOpen = false;

        public void Dispose() => Close();
    }

    public class SerialPortEventArgs : EventArgs
    {
        public byte[] ReceivedBytes { get; set; }
    }

    /// <summary>
    /// 串口电子秤的替身：挂在 Port 上，秤盘上的重量由调用方（测试、宿主）设置；按顶尖PS1X协议应答。
    /// </summary>
    public static class SerialScale
    {
        public static string Port { get; set; } = Environment.GetEnvironmentVariable("SERIAL_SCALE_PORT") ?? "/dev/ttyS0";

        /// <summary>秤盘上的毛重（公斤）；环境变量 SERIAL_SCALE_WEIGHT_FILE 指定的文件存在时，每次称重都从该文件重读（运行中改文件即换秤盘上的货）</summary>
        public static decimal Weight
        {
            get => File.Exists(WeightFile) && decimal.TryParse(File.ReadAllText(WeightFile).Trim(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : weight;
            set => weight = value;
        }

        static decimal weight = decimal.TryParse(Environment.GetEnvironmentVariable("SERIAL_SCALE_WEIGHT"), out var w) ? w : 0m;
        static readonly string WeightFile = Environment.GetEnvironmentVariable("SERIAL_SCALE_WEIGHT_FILE");

        /// <summary>清零、去皮记下的重量，显示净重 = 毛重 - Offset</summary>
        public static decimal Offset { get; set; }

        /// <summary>应答一条指令：0x05 查询重量回一帧 01 02 状态 重量(7) 单位(2) 空格 03 04；&lt;ZK&gt; 清零、&lt;TK&gt; 去皮不回数据</summary>
        internal static byte[] Answer(byte[] command)
        {
            if (command.Length == 1 && command[0] == 0x05)
            {
                var text = "S" + (Weight - Offset).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture).PadLeft(7) + "kg ";
                return new byte[] { 0x01, 0x02 }.Concat(System.Text.Encoding.ASCII.GetBytes(text)).Concat(new byte[] { 0x03, 0x04 }).ToArray();
            }
            if (command.Length >= 3 && command[0] == 0x3C && (command[1] == 0x5A || command[1] == 0x54))
                Offset = Weight;
            return Array.Empty<byte>();
        }
    }

    public class SerialPortExtension
    {
        public event EventHandler<SerialPortEventArgs> ReceiveDataEvent;

        public bool IsOpen { get; private set; }

        private Func<Stream, byte[]> reader;

        /// <summary>
        /// 打开串口，frameReader 从输入流读取一帧；端口上没有设备时返回 false
        /// </summary>
        public bool Open(string port, string baudRate, string dataBits, string stopBits, string flowControl, string parity, Func<Stream, byte[]> frameReader)
        {
            IsOpen = port == SerialScale.Port;
            reader = frameReader ?? reader;
            return IsOpen;
        }

        public bool Send(byte[] data)
        {
            if (!IsOpen) return false;
            var answer = SerialScale.Answer(data);
            if (answer.Length > 0 && reader != null)
                ReceiveDataEvent?.Invoke(this, new SerialPortEventArgs { ReceivedBytes = reader(new MemoryStream(answer)) });
            return true;
        }

        public void DiscardOutBuffer()
        {
        }

        public void Close() => IsOpen = false;
    }
}
