/*
 * Sends text and raw bytes to a network printer through a TcpSocketAsynchClient created for the
 * given address and port. Each Print call connects, writes every buffer in order, and closes the
 * connection in a finally block. A blank address makes the constructor post a toast and then throw
 * a MessageException. Strings are GBK-encoded before sending.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using System.Net.Sockets;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class NetPrinter : Printer
    {
        private TcpSocketAsynchClient? _socket;
        private string _ip;
        private int _port;
        public NetPrinter(string ip, int port)
        {
            _ip = ip;
            _port = port;
            if (string.IsNullOrWhiteSpace(_ip))
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Toast.Make("ip地址不能为空！", ToastDuration.Short, 14d).Show();
                });
                // Throwing here means no instance exists without a socket, which is why the other
                // methods dereference _socket with the null-forgiving operator.
                throw new MessageException("ip地址不能为空！");
            }
            _socket = new TcpSocketAsynchClient(_ip, _port);

        }
        public override async Task Print(List<string> msgs, bool close = true)
        {
            // The outcome is read from Connected below; this overload reports a failed connection
            // with a toast.
            _socket!.Connect(5000);
            if (!_socket!.Connected)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Toast.Make($"未能连接到打印机:{_ip}", ToastDuration.Short, 14d).Show();
                });
                return;
            }

            try
            {
                foreach (var msg in msgs)
                {
                    await Write(msg);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "网络打印出错");
            }
            finally
            {
                Close();
            }
        }

        public override async Task Print(List<byte[]> msgs, bool close = true)
        {
            _socket!.Connect(5000);
            if (!_socket!.Connected)
            {
                // Unlike the string overload, this one only logs a failed connection and shows no
                // toast.
                LogUtil.Error("未能连接到打印机");
                return;
            }
            try
            {
                foreach (var bytes in msgs)
                {
                    await Write(bytes);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "网络打印出错");
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Exceptions from closing are logged and swallowed, so the call in Print's finally block
        /// cannot replace an error already logged there.
        /// </summary>
        public override void Close()
        {
            if (_socket is not null)
            {
                try
                {
                    _socket.Close();
                }
                catch (Exception ex)
                {
                    LogUtil.Error("关闭打印机网络连接失败", ex);
                }
            }
        }

        private async Task Write(string msg)
        {
            var bytes = System.Text.Encoding.GetEncoding("GBK").GetBytes(msg);
            await Write(bytes);
        }

        private Task Write(byte[] bytes)
        {
            // Skips the send when the connection has dropped, so any remaining buffers in Print's
            // loop are silently not sent.
            if (_socket!.Connected)
            {
                _socket.Send(bytes, 5000);
            }
            return Task.CompletedTask;
        }
    }
}
