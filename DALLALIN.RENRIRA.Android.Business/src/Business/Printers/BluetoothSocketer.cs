/*
 * Sends print data to a paired Bluetooth printer, chosen by its device name, over an RFCOMM
 * socket. GetSocketer keeps one instance per name in a static dictionary, so the cached device and
 * socket are reused by later calls. Each Print call first runs Connect, which asks for Bluetooth
 * permission, looks up the paired device by name and opens the socket. Strings are encoded as GBK
 * and then go through the same Write path as byte arrays. Permission and connection failures are
 * shown as toasts on the main thread, and write errors are logged.
 */
using Android.App;
using Android.Bluetooth;
using Android.OS;
using Java.Util;
using DALLALIN.RENRIRA.Android.Common;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Toast = CommunityToolkit.Maui.Alerts.Toast;
namespace DALLALIN.RENRIRA.Android.Business.Printers
{
    public class BluetoothSocketer
    {
        private string _deviceName;
        /// <summary>
        /// Cached after the first successful lookup in Connect and reused for every later
        /// connection by this instance.
        /// </summary>
        private global::Android.Bluetooth.BluetoothDevice _currentDevice;
        /// <summary>
        /// Replaced by a new socket each time Connect runs while not connected; IsConnected reads
        /// its state.
        /// </summary>
        private BluetoothSocket _socket;
        /// <summary>
        /// 蓝牙UUID
        /// </summary>
        static UUID UUID = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
        /// <summary>
        /// Holds one instance per device name for the life of the process; no code here removes
        /// entries.
        /// </summary>
        static ConcurrentDictionary<string, BluetoothSocketer> _dic = new ConcurrentDictionary<string, BluetoothSocketer>();
        public static BluetoothSocketer GetSocketer(string deviceName)
        {
            // A null name makes this dictionary lookup throw ArgumentNullException, so only empty
            // or whitespace names reach the constructor's warning.
            if (_dic.TryGetValue(deviceName, out var sockerer))
                return sockerer;

            sockerer = new BluetoothSocketer(deviceName);

            // TryAdd fails only if another caller registered the same name after the lookup above;
            // in that case this throws instead of returning the other instance.
            if (!_dic.TryAdd(deviceName, sockerer))
                throw MessageException.GetException($"蓝牙打印机[{deviceName}]添加失败");

            return sockerer;
        }
        /// <summary>
        /// Private, so instances come only from GetSocketer. A blank name still creates and caches
        /// an instance and only shows a toast.
        /// </summary>
        private BluetoothSocketer(string deviceName)
        {
            _deviceName = deviceName;
            if (string.IsNullOrWhiteSpace(_deviceName))
            {
                // Not awaited: the toast is queued on the main thread and the constructor returns
                // at once.
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    double fontSize = 0;
                    14.TryParseDoubleForIdiom(out fontSize);
                    await Toast.Make($"打印机设备不能为空", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                });
            }
        }
        private async Task Connect()
        {
            // An open socket is reused, so repeated Print calls skip the permission check and the
            // device lookup.
            if (IsConnected)
                return;
            //检测权限
            if (!await HasPermission())
            {
                return;
            }
            //先检测已匹中的设备是否存在
            if (_currentDevice == null)
            {
                // Searches only devices that are already paired; no discovery is started.
                _currentDevice = GetBluetoothDevice(_deviceName);
                if (_currentDevice == null)
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        double fontSize = 0;
                        14.TryParseDoubleForIdiom(out fontSize);
                        await Toast.Make($"未能连接到打印机:{_currentDevice}", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                    });
                    // Returning without a socket leaves IsConnected false, which Print checks
                    // next.
                    return;
                }
            }

            // Creates the socket for the well-known Serial Port Profile UUID. ConnectAsync is not
            // wrapped in a try block, so its exceptions reach the caller of Print.
            _socket = _currentDevice.CreateRfcommSocketToServiceRecord(UUID);
            await _socket.ConnectAsync();
        }
        private bool IsConnected
        {
            get
            {
                // False before the first successful Connect.
                if (_socket == null)
                    return false;
                return _socket.IsConnected;
            }
        }
        /// <summary>
        /// Text variant: Write encodes each string as GBK, and the strings are sent in list order.
        /// </summary>
        public async Task Print(List<string> msgs, bool close = true)
        {
            await Connect();
            // Covers every early return from Connect: no permission, no paired device with that
            // name, or a socket that did not connect.
            if (!IsConnected)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    double fontSize = 0;
                    14.TryParseDoubleForIdiom(out fontSize);
                    await Toast.Make($"未能连接到打印机:{_currentDevice}", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                });
                return;
            }
            try
            {
                // Items are written in order; an exception skips the remaining items and is
                // logged, not rethrown.
                foreach (var msg in msgs)
                    await Write(msg);
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "蓝牙打印出错");
            }
            finally
            {
                Close();
            }
        }
        /// <summary>
        /// Byte variant for data that is already encoded; it follows the same connect, write and
        /// log steps as the string overload.
        /// </summary>
        public async Task Print(List<byte[]> msgs, bool close = true)
        {
            await Connect();

            if (!IsConnected)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    double fontSize = 0;
                    14.TryParseDoubleForIdiom(out fontSize);
                    await Toast.Make($"未能连接到打印机:{_currentDevice}", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                });
                return;
            }

            try
            {
                foreach (var msg in msgs)
                    await Write(msg);
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "蓝牙打印出错");
            }
            finally
            {
                Close();
            }
        }
        private async Task Write(string msg)
        {
            // GBK uses two bytes for each Chinese character and one for each ASCII character, so
            // "AB" plus two Chinese characters becomes 6 bytes.
            var buffer = System.Text.Encoding.GetEncoding("GBK").GetBytes(msg);
            await Write(buffer);
        }
        /// <summary>
        /// Writes synchronously to the socket stream and returns a completed task. If the socket
        /// has dropped, the bytes are skipped without an error.
        /// </summary>
        private Task Write(byte[] bytes)
        {
            if (IsConnected)
            {
                _socket.OutputStream.Write(bytes);
                _socket.OutputStream.Flush();
            }
            return Task.CompletedTask;
        }
        public void Close()
        {
        }
        /// <summary>
        /// Returns the first paired device whose name matches exactly (ordinal, case-sensitive).
        /// Returns null when there is no adapter, no paired-device set or no match.
        /// </summary>
        private static global::Android.Bluetooth.BluetoothDevice GetBluetoothDevice(string name)
        {
            var adapter = GetBluetoothAdapter();
            if (adapter == null)
                return null;
            var devices = adapter.BondedDevices;
            if (devices == null)
                return null;

            return devices
                .Where(t => t.Name == name)
                .FirstOrDefault();
        }
        /// <summary>
        /// Null means no adapter could be obtained, which differs from false for an adapter that is
        /// switched off.
        /// </summary>
        public static bool? IsBluetoothOpen()
        {
            var adapter = GetBluetoothAdapter();
            if (adapter == null)
                return null;

            return adapter.IsEnabled;
        }
        private static BluetoothAdapter GetBluetoothAdapter()
        {
            BluetoothAdapter adapter = null;
            // SdkInt above 31 (API 32 and later) takes the adapter from BluetoothManager; older
            // versions use the static default adapter.
            if ((int)Build.VERSION.SdkInt > 31)
            {
                var manager = global::Android.App.Application.Context.GetSystemService("bluetooth") as global::Android.Bluetooth.BluetoothManager;
                adapter = manager.Adapter;
            }
            else
            {
                adapter = global::Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            }
            return adapter;
        }
        /// <summary>
        /// 获取所有打印机
        /// </summary>
        public static async Task<List<string>> GetAllBluetoothPrinters()
        {
            // Null means permission was refused, while an empty list means there is no adapter.
            if (!await HasPermission())
            {
                return null;
            }
            var adapter = GetBluetoothAdapter();
            if (adapter == null)
                return new List<string>();

            var devices = adapter.BondedDevices;
            // Lists the names of every paired device, not only printers; returns null if the
            // paired-device set is null.
            return devices?.Select(t => t.Name)?.ToList();
        }
        /// <summary>
        /// 判断并取权限
        /// </summary>
        private static async Task<bool> HasPermission()
        {
            //检测并申请权限
            if (!await CheckAndRequestBluetoothPermission())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检测并申请蓝牙相关权限
        /// </summary>
        private static async Task<bool> CheckAndRequestBluetoothPermission()
        {
            try
            {
                // The user is asked only when the current status is not already granted.
                var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<BluetoothPermissions>();

                if (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
                {
                    return true;
                }

                //申请蓝牙相关权限
                status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<BluetoothPermissions>();

                if (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, $"检查蓝牙权限错误");
            }
            // Reached on denial or exception, so callers do not proceed to Bluetooth calls
            // without a grant.
            return false;
        }
    }
}
