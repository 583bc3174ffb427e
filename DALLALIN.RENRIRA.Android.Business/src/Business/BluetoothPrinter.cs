/*
 * Prints text and raw byte commands to a paired Bluetooth device over an RFCOMM socket, and lists
 * the names of paired devices. The constructor finds the device by name among the adapter's bonded
 * devices. Each Print call then connects on demand, checking and requesting Bluetooth permission
 * first. It writes every buffer synchronously to the socket's output stream and calls Close in a
 * finally block. The socket is kept in a field, so a later Print reuses it while it still reports
 * connected.
 */
using Android.Bluetooth;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using DALLALIN.RENRIRA.Android.Business.Printers;
using DALLALIN.RENRIRA.Android.Common;
using Permissions = Microsoft.Maui.ApplicationModel.Permissions;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class BluetoothPrinter : Printer
    {
        private string _deviceName;
        /// <summary>
        /// Stays null when the name is blank or matches no bonded device, and nothing reassigns it,
        /// so such an instance never opens a socket.
        /// </summary>
        private BluetoothDevice? _currentDevice;
        /// <summary>
        /// Created by Connect and kept across Print calls; IsConnected reads its state.
        /// </summary>
        private BluetoothSocket? _socket;
        /// <summary>
        /// Fixed service UUID for the RFCOMM socket; the device must offer a service record with
        /// this UUID for ConnectAsync to succeed.
        /// </summary>
        static Java.Util.UUID? UUID = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// Never throws for a bad name: failures are reported by a toast posted to the main thread
        /// without waiting, and the object is still built, unlike NetPrinter, which throws.
        /// </summary>
        public BluetoothPrinter(string deviceName)
        {
            _deviceName = deviceName;
            if (string.IsNullOrWhiteSpace(_deviceName))
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Toast.Make("打印机设备不能为空", ToastDuration.Short, 14d).Show();
                });
                return;
            }
            // The lookup is exact, so "Printer A" does not match a bonded device named "printer
            // a".
            _currentDevice = GetBluetoothDevice(_deviceName);
            if (_currentDevice is null)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Toast.Make($"未能连接到打印机:{_currentDevice}", ToastDuration.Short, 14d).Show();
                });
                return;
            }
        }

        /// <summary>
        /// 判断是否有权限连接并打印
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> HasPermission()
        {
            // Passes through the result of CheckAndRequestBluetoothPermission, so calling it may
            // show the system permission prompt.
            var canUsePrint = await CheckAndRequestBluetoothPermission();
            if (!canUsePrint)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 连接
        /// </summary>
        /// <returns></returns>
        private async Task Connect()
        {
            // Returning early while connected makes repeated Print calls reuse one socket instead
            // of opening a new one each time.
            if (IsConnected)
            {
                return;
            }
            var canUsePrint = await HasPermission();
            if (!canUsePrint)
            {
                return;
            }
            // Needs a device found in the constructor; without one no socket is opened.
            if (_currentDevice is null)
            {
                return;
            }
            // Exceptions from creating or connecting the socket are not caught here; Print calls
            // Connect before its try block, so they reach Print's caller. After a failed
            // ConnectAsync, IsConnected is false and the next call creates a fresh socket.
            _socket = _currentDevice.CreateRfcommSocketToServiceRecord(UUID);
            await _socket.ConnectAsync();
        }

        /// <summary>
        /// 判断是否已连接
        /// </summary>
        private bool IsConnected => _socket?.IsConnected == true;

        /// <summary>
        /// 关闭
        /// </summary>
        public override void Close()
        { }

        /// <summary>
        /// 检查并申请权限
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> CheckAndRequestBluetoothPermission()
        {
            try
            {
                // Checks first so the request prompt appears only when access is not already
                // granted.
                var adaptedStatus = await Permissions.CheckStatusAsync<BluetoothPermissions>();
                if (adaptedStatus == PermissionStatus.Granted)
                {
                    return true;
                }
                var requestStatus = await Permissions.RequestAsync<BluetoothPermissions>();
                if (requestStatus == PermissionStatus.Granted)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "检查蓝牙权限错误");
            }
            // Returns false when the request is denied or throws, so callers do not attempt
            // the connection.
            return false;
        }

        /// <summary>
        /// 打印字符串
        /// </summary>
        /// <param name="msgs"></param>
        /// <param name="close"></param>
        /// <returns></returns>
        public override async Task Print(List<string> msgs, bool close = true)
        {
            // When Connect returns early because of no permission or no device, the socket stays
            // null and the check below shows the toast.
            await Connect();
            if (!IsConnected)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Toast.Make($"未能连接到打印机:{_currentDevice}", ToastDuration.Short, 14d).Show();
                });
                return;
            }
            try
            {
                // Messages go out in list order. The first failing write ends the loop, later
                // messages are not sent, and the error is only logged.
                foreach (var msg in msgs)
                {
                    await Write(msg);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "蓝牙打印出错");
            }
            finally
            {
                // Runs whether the writes finished or failed; this class's Close does nothing, so
                // the socket stays open for the next call.
                Close();
            }
        }

        /// <summary>
        /// 打印二进制数据
        /// </summary>
        /// <param name="msgs"></param>
        /// <param name="close"></param>
        /// <returns></returns>
        public override async Task Print(List<byte[]> msgs, bool close = true)
        {
            await Connect();
            if (!IsConnected)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Toast.Make($"未能连接到打印机:{_currentDevice}", ToastDuration.Short, 14d).Show();
                });
                return;
            }
            try
            {
                // Same order and failure handling as the string overload, with each array sent
                // unchanged.
                foreach (var bytes in msgs)
                {
                    await Write(bytes);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "蓝牙打印出错");
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// 写入到打印机
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private async Task Write(string msg)
        {
            // Strings are encoded as GBK bytes. GetEncoding throws if no GBK code page is
            // registered, and Print's catch logs that exception.
            var bytes = System.Text.Encoding.GetEncoding("GBK").GetBytes(msg);
            await Write(bytes);
        }

        /// <summary>
        /// 写入到打印机
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private Task Write(byte[] bytes)
        {
            // Bytes are dropped silently when the socket is not connected. The write and flush
            // block the caller, and the method returns an already completed task.
            if (IsConnected)
            {
                _socket!.OutputStream!.Write(bytes, 0, bytes.Length);
                _socket.OutputStream.Flush();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 判断蓝牙是否已开
        /// </summary>
        /// <returns></returns>
        public static bool? IsBluetoothOpen()
        {
            // Null means no adapter was found; false means an adapter exists but Bluetooth is off.
            var bluetoothAdapter = GetBluetoothAdapter();
            return bluetoothAdapter?.IsEnabled;
        }

        /// <summary>
        /// 得到蓝牙适配器
        /// </summary>
        /// <returns></returns>
        private static BluetoothAdapter? GetBluetoothAdapter()
        {
            BluetoothAdapter? defaultAdapter = null;
            // From API level 32 the adapter comes from the BluetoothManager system service; older
            // versions use the static DefaultAdapter.
            if (OperatingSystem.IsAndroidVersionAtLeast(32))
            {
                var context = global::Android.App.Application.Context;
                var bluetoothManager = context.GetSystemService(global::Android.Content.Context.BluetoothService) as BluetoothManager;
                defaultAdapter = bluetoothManager!.Adapter;
            }
            else
            {
                defaultAdapter = BluetoothAdapter.DefaultAdapter;
            }
            return defaultAdapter;
        }

        /// <summary>
        /// 得到所有已配对打印机的名称
        /// </summary>
        /// <returns></returns>
        public static async Task<List<string>?> GetAllBluetoothPrinters()
        {
            // Null when permission is denied or the bonded set is null, an empty list when there
            // is no adapter, and otherwise the names of all bonded devices, whether printers or
            // not.
            var canUsePrint = await HasPermission();
            if (!canUsePrint)
            {
                return null;
            }

            var defaultAdapter = GetBluetoothAdapter();
            if (defaultAdapter is null)
            {
                return new List<string>();
            }
            var devices = defaultAdapter.BondedDevices;
            return devices?.Select(t => t.Name!)?.ToList();
        }

        /// <summary>
        /// 根据名称得到蓝牙设备信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static BluetoothDevice? GetBluetoothDevice(string name)
        {
            var defaultAdapter = GetBluetoothAdapter();
            if (defaultAdapter is null)
            {
                return null;
            }
            var devices = defaultAdapter.BondedDevices;
            if (devices == null)
            {
                return null;
            }
            // Uses case-sensitive string equality; if several bonded devices share the name, the
            // first in the set's enumeration order is returned.
            return devices.Where(t => t.Name == name).FirstOrDefault();
        }
    }
}
