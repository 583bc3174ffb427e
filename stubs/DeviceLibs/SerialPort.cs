// Stands in for the Android serial-port library (SerialPort, SerialPortExtension, SerialPortEventArgs):
// there is no serial device here, so opening reports no device (the constructor throws, Open returns false).
namespace DALLALIN.RENRIRA.Android.Common
{
    public class SerialPort : IDisposable
    {
        public SerialPort(string device, int baudrate) : this(device, baudrate, false, null)
        {
        }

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

    public class SerialPortExtension
    {
        public event EventHandler<SerialPortEventArgs> ReceiveDataEvent;

        public bool IsOpen { get; private set; }

        /// <summary>
        /// 打开串口，frameReader 从输入流读取一帧；无设备时返回 false
        /// </summary>
        public bool Open(string port, string baudRate, string dataBits, string stopBits, string flowControl, string parity, Func<Stream, byte[]> frameReader)
        {
            IsOpen = false;
            return false;
        }

        public bool Send(byte[] data) => IsOpen;

        public void DiscardOutBuffer()
        {
        }

        public void Close() => IsOpen = false;
    }
}
