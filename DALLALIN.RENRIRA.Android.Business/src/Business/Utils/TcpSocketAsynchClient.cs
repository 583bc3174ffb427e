/*
 * A synchronous TCP client bound to one host and port that opens its connection on demand. Connect
 * starts an asynchronous connect and polls it every 20 ms until it succeeds or the timeout passes.
 * Send and SendWaitReply connect first when needed, then write the whole buffer. SendWaitReply
 * also reads the reply in 1024-byte chunks. Errors in both are logged and turned into false or
 * null rather than thrown.
 */
using DALLALIN.RENRIRA.Android.Common;
using System.Net.Sockets;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Business.Utils;

public class TcpSocketAsynchClient
{
    private int _port;
    private string _host;
    private TcpClient _client;

    public TcpSocketAsynchClient(string ip, int port)
    {
        _host = ip;
        _port = port;
    }

    /// <summary>
    /// Reports a connection only if a client has been created and the socket still reports it.
    /// </summary>
    public bool Connected => this._client != null && this._client.Connected;

    public bool Connect(int timeOut)
    {
        if (_client != null && _client.Connected == true)
        {
            return true;
        }
        CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
        _client = new TcpClient();
        // Not awaited; the loop below detects success by polling Connected.
        _client.ConnectAsync(_host, _port, cancelTokenSource.Token);
        DateTime startTime = DateTime.Now;
        do
        {
            Thread.Sleep(20);
            if (_client.Connected)
            {
                return true;
            }
            TimeSpan ts = DateTime.Now - startTime;
            // With timeOut 5000 the loop checks about 250 times before it cancels the attempt and
            // closes the socket.
            if (ts.TotalMilliseconds >= timeOut)
            {
                cancelTokenSource.Cancel();
                _client.Close();
                _client.Dispose();
                return false;
            }
        } while (true);
    }
    public void Close()
    {
        if (_client != null)
        {
            // Shutdown before Close flushes both directions; Shutdown only runs while the socket
            // is still connected.
            if (_client.Connected)
            {
                _client.Client.Shutdown(SocketShutdown.Both);
            }
            _client.Close();
            _client.Dispose();
        }
        // Cleared even when there was no client, so the next send builds a fresh connection.
        _client = null;
    }
    /// <summary>
    /// 发送，无需返回数据
    /// </summary>
    /// <param name="data"></param>
    /// <param name="timeOut"></param>
    /// <returns></returns>
    public bool Send(byte[] data, int timeOut = 5000)
    {
        try
        {
            // The connection is made before the data check, so an empty payload still opens a
            // connection if none exists.
            if (this._client == null || this._client.Connected == false)
            {
                var isConnected = Connect(timeOut);
                if (isConnected == false)
                {
                    // Caught below, so a failed connect reaches the caller as false after being
                    // logged.
                    throw new Exception($"未能连接地址:{this._host},端口:{this._port}");
                }
            }
            if (data.IsNullOrEmpty())
            {
                return false;
            }
            this._client.Client.SendTimeout = timeOut;
            var sendLength = this._client.Client.Send(data);
            // Success means the socket accepted every byte in one call; a partial write returns
            // false.
            if (sendLength == data.Length)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("发送数据错误", ex);
            return false;
        }
    }
    /// <summary>
    /// 发送命令并等待返回结果
    /// </summary>
    /// <param name="data"></param>
    /// <param name="timeOut"></param>
    /// <returns></returns>
    public byte[]? SendWaitReply(byte[] data, int timeOut = 5000, int receiveTimeout = 5000)
    {
        try
        {
            if (this._client == null || this._client.Connected == false)
            {
                var isConnected = Connect(timeOut);
                if (isConnected == false)
                {
                    throw new Exception($"未能连接地址:{this._host},端口:{this._port}");
                }
            }
            if (data.IsNullOrEmpty())
            {
                return default;
            }
            // The send timeout reuses the connect timeout; the reply wait has its own
            // receiveTimeout.
            this._client.Client.SendTimeout = timeOut;
            var sendLength = this._client.Client.Send(data);
            if (sendLength == data.Length)
            {
                List<byte>? outdata = null;
                var size = 1024;
                while (this._client.Connected)
                {
                    var dataTemp = new byte[size];
                    this._client.Client.ReceiveTimeout = receiveTimeout;
                    // Blocks until data arrives; passing receiveTimeout raises a SocketException,
                    // which the catch turns into null.
                    var length = this._client.Client.Receive(dataTemp, SocketFlags.None);
                    if (length > 0)
                    {
                        if (outdata == null)
                        {
                            outdata = new List<byte>();
                        }
                        for (int i = 0; i < length; i++)
                        {
                            outdata.Add(dataTemp[i]);
                        }
                        // A full 1024-byte read is taken to mean more data follows. For a
                        // 1500-byte reply, the first read returns 1024 and loops, and the second
                        // returns 476 and stops. A reply that is an exact multiple of 1024 waits
                        // on one more Receive.
                        if (length >= size)
                        {
                            Thread.Sleep(10);
                            continue;
                        }
                    }
                    if (outdata.Count > 0)
                    {
                        break;
                    }
                    Thread.Sleep(10);
                }
                // Returns null when the socket disconnects before any byte is collected.
                return outdata?.ToArray();
            }
            else
            {
                return default;
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("发送数据错误", ex);
            return default;
        }
    }

    public bool Send(string data, Encoding encoding, int timeOut = 5000)
    {
        // The caller chooses the encoding; the bytes then take the same connect and send path as a
        // raw buffer.
        var bytes = encoding.GetBytes(data);
        return Send(bytes, timeOut);
    }
}
