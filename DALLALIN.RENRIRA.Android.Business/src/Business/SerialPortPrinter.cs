/*
 * Prints to a serial port that is built lazily from a stored port name and baud rate. Each Print
 * call runs Connect, which creates a new SerialPort when none exists or the current one is not
 * open, then writes the messages in list order. Strings are GBK-encoded first. If the port is
 * still not open after Connect, the string overload shows a toast and returns, while the byte
 * overload shows the toast and throws MessageException. Close disposes the port and clears the
 * field, so the next Print builds a new one.
 */
using System.Text;

using Microsoft.Maui.ApplicationModel;

using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class SerialPortPrinter : Printer
    {
        /// <summary>
        /// Null until the first Connect, and null again after Close.
        /// </summary>
        private SerialPort _serialPort = null!;

        private string _portName;

        private int _baudrate;

        public SerialPortPrinter(string portName, int baudrate)
        {
            _portName = portName;
            _baudrate = baudrate;
        }

        public async override Task Print(List<string> msgs, bool close = false)
        {
            Connect();
            if (!_serialPort.IsOpen)
            {
                // Not awaited: the toast is queued on the main thread while Print returns at once.
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    ObjectExtend.TryParseDoubleForIdiom(14, out var fontSize);
                    await CommunityToolkit.Maui.Alerts.Toast.Make("未能连接到串口:" + _portName, CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                });
                return;
            }
            foreach (var msg in msgs)
            {
                await Write(msg);
            }

            // close defaults to false, so the port stays open between calls unless the caller asks
            // otherwise.
            if (close)
            {
                Close();
            }
        }

        public async override Task Print(List<byte[]> msgs, bool close = false)
        {
            Connect();
            if (!_serialPort.IsOpen)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    ObjectExtend.TryParseDoubleForIdiom(14, out var fontSize);
                    await CommunityToolkit.Maui.Alerts.Toast.Make("未能连接到串口:" + _portName, CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                });
                throw new MessageException("未能连接到串口:" + _portName);
            }
            foreach (var bytes in msgs)
            {
                await Write(bytes);
            }

            if (close)
            {
                Close();
            }
        }

        public override void Close()
        {
            // Only acts on an open port; a port that exists but is not open is left for Connect to
            // dispose.
            if (_serialPort != null && _serialPort.IsOpen)
            {
                _serialPort.Close();
                _serialPort.Dispose();
                _serialPort = null!;
            }
        }

        void Connect()
        {
            if (_serialPort == null || !_serialPort.IsOpen)
            {
                try
                {
                    // Disposes a port that exists but is closed before building its replacement.
                    if (_serialPort != null)
                    {
                        _serialPort.Dispose();
                        _serialPort = null!;
                    }
                    _serialPort = new SerialPort(_portName, _baudrate);
                }
                catch (Exception ex)
                {
                    LogUtil.Error("无法连接串口", ex);
                    // A failure to build the port is logged with the original exception and
                    // rethrown as MessageException naming the port.
                    throw new MessageException($"无法连接接口{_portName}");
                }
            }
        }

        async Task Write(string msg)
        {
            // Text goes out as GBK bytes, so each Chinese character is sent as two bytes.
            var bytes = Encoding.GetEncoding("GBK").GetBytes(msg);
            await Write(bytes);
        }

        Task Write(byte[] bytes)
        {
            // If the port closed after the check in Print, the write is skipped silently; the
            // method always completes synchronously.
            if (_serialPort.IsOpen)
            {
                _serialPort.Write(bytes, bytes.Length);
            }
            return Task.CompletedTask;
        }
    }
}
