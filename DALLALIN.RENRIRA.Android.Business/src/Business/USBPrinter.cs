/*
 * Drives a USB printer through Android's UsbManager. The constructor looks the device up by name
 * among attached devices and keeps the first printer-class interface with a bulk OUT endpoint
 * (Init). It throws if the name is blank or no such device exists. CanPrint checks permission and
 * asks the system for it when it is missing; the answer arrives as a broadcast handled by
 * UsbPrintBroadcastReceiver. Each Print opens the device, claims the interface, sends all messages
 * joined into one bulk transfer, then releases and closes the connection in finally, so no
 * connection is held between calls.
 */
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Microsoft.Maui.ApplicationModel;

using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

using Application = Android.App.Application;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class USBPrinter : Printer
    {
        private Context _context;
        private UsbManager _usbManager;
        /// <summary>
        /// _usbDevice, _usbInterface and _usbEndpoint are set together by Init. The constructor
        /// throws when Init fails, so any constructed instance has all three.
        /// </summary>
        private UsbDevice? _usbDevice;
        private UsbInterface? _usbInterface;
        private UsbEndpoint? _usbEndpoint;

        string _deviceName = string.Empty;

        public USBPrinter(string deviceName)
        {
            _deviceName = deviceName;
            if (string.IsNullOrWhiteSpace(_deviceName))
            {
                // Checked before the manager is touched, so a blank name fails without enumerating
                // devices.
                throw MessageException.GetException("打印机设备不能为空");
            }
            _context = Application.Context;
            _usbManager = GetManager(_context);
            var result = Init();
            if (!result)
            {
                throw MessageException.GetException("未找到UBS打印机");
            }
            // A trial open, claim and release happens only when permission is already held.
            // Otherwise the CanPrint read inside TryConnect starts the permission request and the
            // trial is skipped.
            TryConnect();
        }

        public override bool CanPrint
        {
            get
            {
                // Reading CanPrint has a side effect: each read without permission raises a new
                // system permission request.
                var hasPermission = _usbManager.HasPermission(_usbDevice);
                if (!hasPermission)
                {
                    // This action must match ACTION_USB_PERMISSION in UsbPrintBroadcastReceiver so
                    // the result reaches it. SetPackage limits delivery to this app.
                    var intent = new Intent("com.usb.printer.USB_PERMISSION");
                    intent.SetPackage(_context.PackageName);
                    // From API level 31 a PendingIntent must declare mutability; Mutable lets the
                    // system add the device and permission-granted extras to the broadcast.
                    var flags = OperatingSystem.IsAndroidVersionAtLeast(31) ? PendingIntentFlags.Mutable : (PendingIntentFlags)0;
                    PendingIntent pendingIntent = PendingIntent.GetBroadcast(_context, 0, intent, flags);
                    _usbManager.RequestPermission(_usbDevice, pendingIntent);
                }
                // Returns the state from before the request, so the call that triggers the prompt
                // still reports false even if the user grants it.
                return hasPermission;
            }
        }

        public override string Name => string.Empty;

        public override PrintPortType PortType => PrintPortType.USB;

        public override async Task Print(List<string> msgs, bool close = true)
        {
            if (!CanPrint)
            {
                // Not awaited: Print returns without printing or throwing. An unopenable device
                // throws instead.
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    ObjectExtend.TryParseDoubleForIdiom(14, out var fontSize);
                    await CommunityToolkit.Maui.Alerts.Toast.Make("UBS打印机未授权或未连接", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                });
                return;
            }

            UsbDeviceConnection? connection = null;
            try
            {
                connection = _usbManager.OpenDevice(_usbDevice);
                if (connection != null)
                {
                    // force true lets the claim detach any kernel driver bound to the interface.
                    connection.ClaimInterface(_usbInterface, true);
                    // Messages are joined with no separator, so ["A","B"] is sent as "AB" in one
                    // transfer.
                    await this.Write(connection, string.Join("", msgs));
                }
                else
                {
                    throw MessageException.GetException("USB设备无法连接或未连接");
                }
            }
            finally
            {
                // Release and close run even when the transfer throws.
                if (connection != null)
                {
                    connection.ReleaseInterface(_usbInterface);
                    connection.Close();
                }
            }
        }

        public async override Task Print(List<byte[]> msgs, bool close = true)
        {
            if (!CanPrint)
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    ObjectExtend.TryParseDoubleForIdiom(14, out var fontSize);
                    await CommunityToolkit.Maui.Alerts.Toast.Make("UBS打印机未授权或未连接", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                });
                return;
            }

            UsbDeviceConnection? connection = null;
            try
            {
                connection = _usbManager.OpenDevice(_usbDevice);
                if (connection != null)
                {
                    connection.ClaimInterface(_usbInterface, true);
                    // Buffers are concatenated in order, so [1,2] and [3] become one 3-byte
                    // transfer [1,2,3].
                    List<byte> bytes = new List<byte>();
                    foreach (var buff in msgs)
                    {
                        bytes.AddRange(buff);
                    }
                    await this.Write(connection, bytes.ToArray());
                    bytes.Clear();
                }
                else
                {
                    throw MessageException.GetException("USB设备无法连接或未连接");
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.ReleaseInterface(_usbInterface);
                    connection.Close();
                }
            }
        }

        public static UsbManager GetManager(Context context)
        {
            // The cast with as yields null if the service is not a UsbManager.
            return context.GetSystemService("usb") as UsbManager;
        }

        void TryConnect()
        {
            if (!CanPrint)
            {
                return;
            }
            UsbDeviceConnection connection = null;
            try
            {
                connection = _usbManager.OpenDevice(_usbDevice);
                if (connection != null)
                {
                    connection.ClaimInterface(_usbInterface, true);
                }
                else
                {
                    throw MessageException.GetException("USB设备无法连接或未连接");
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.ReleaseInterface(_usbInterface);
                    connection.Close();
                }
            }
        }

        Task Write(UsbDeviceConnection connection, string msg)
        {
            var bytes = System.Text.Encoding.GetEncoding("GBK").GetBytes(msg);
            // Bulk transfer on the OUT endpoint with a 3000 ms timeout.
            return connection.BulkTransferAsync(_usbEndpoint, bytes, bytes.Length, 3000);
        }

        Task Write(UsbDeviceConnection connection, byte[] bytes)
        {
            return connection.BulkTransferAsync(_usbEndpoint, bytes, bytes.Length, 3000);
        }

        bool Init()
        {
            // The name is compared only after a printer-class interface with a bulk OUT endpoint
            // is found, and the first match wins. A device with the right name but no such
            // endpoint gives false.
            foreach (var device in _usbManager.DeviceList.Values)
            {
                for (int i = 0; i < device.InterfaceCount; i++)
                {
                    var usbInterface = device.GetInterface(i);
                    if (usbInterface.InterfaceClass == UsbClass.ClassPrinter)// 查找打印机接口
                    {
                        for (int x = 0; x < usbInterface.EndpointCount; x++)
                        {
                            var ep = usbInterface.GetEndpoint(x);
                            if (ep.Type == UsbAddressing.TransferBulk && ep.Direction == UsbAddressing.Out)// 初始化打印机使用的数据传输口
                            {
                                if (device.DeviceName == _deviceName)
                                {
                                    this._usbDevice = device;
                                    this._usbInterface = usbInterface;
                                    this._usbEndpoint = ep;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same interface and endpoint test as Init but does not compare names. A name is
        /// added once per qualifying endpoint, so a device with two such endpoints appears twice.
        /// </summary>
        public static List<string> GetAllUsbPrinters()
        {
            var devices = GetManager(Application.Context).DeviceList;
            List<string> list = new List<string>();
            foreach (var device in devices.Values)
            {
                for (int i = 0; i < device.InterfaceCount; i++)
                {
                    var usbInterface = device.GetInterface(i);
                    if (usbInterface.InterfaceClass == UsbClass.ClassPrinter)// 查找打印机接口
                    {
                        for (int x = 0; x < usbInterface.EndpointCount; x++)
                        {
                            var ep = usbInterface.GetEndpoint(x);
                            if (ep.Type == UsbAddressing.TransferBulk && ep.Direction == UsbAddressing.Out)// 初始化打印机使用的数据传输口
                            {
                                list.Add(device.DeviceName);
                            }
                        }
                    }
                }
            }
            return list;
        }
    }
}
