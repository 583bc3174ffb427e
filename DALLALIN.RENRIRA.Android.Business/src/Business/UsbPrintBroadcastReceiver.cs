/*
 * Listens for three broadcasts: this app's USB permission result, device detach and device attach.
 * Each is reported with a toast. On attach, the device's interfaces are scanned with the same
 * printer-class and bulk OUT test as USBPrinter. On a match, the optional callback receives the
 * device name; PrinterFactory passes UsbInitPrinter. Register and UnRegister both use the
 * application context captured in the constructor.
 */
using Android.Content;
using Android.Hardware.Usb;
using Microsoft.Maui.ApplicationModel;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class UsbPrintBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Must equal the action USBPrinter.CanPrint puts in its permission PendingIntent, or
        /// permission results are never seen here.
        /// </summary>
        private const string ACTION_USB_PERMISSION = "com.usb.printer.USB_PERMISSION";
        private Context? _context;
        /// <summary>
        /// Optional; when null, an attached printer is only announced by toast.
        /// </summary>
        private Action<string>? _deviceAttachedCallback;

        /// <summary>
        /// 实例化一个广播接收器
        /// </summary>
        /// <param name="deviceAttachedCallback">连接到新设备时的执行程序</param>
        public UsbPrintBroadcastReceiver(Action<string>? deviceAttachedCallback = null)
        {
            _context = global::Android.App.Application.Context;
            _deviceAttachedCallback = deviceAttachedCallback;
        }

        public void Register()
        {
            // 注册USB管理广播
            var filter = new IntentFilter(ACTION_USB_PERMISSION);
            filter.AddAction(UsbManager.ActionUsbDeviceDetached);
            filter.AddAction(UsbManager.ActionUsbDeviceAttached);
            // One filter covers all three actions, so OnReceive tells them apart by the intent
            // action.
            _context.RegisterReceiver(this, filter);
        }

        public void UnRegister()
        {
            try
            {
                // Unregistering a receiver that is not registered throws; the catch only logs, so
                // a second call or a call before Register does not propagate.
                _context.UnregisterReceiver(this);
            }
            catch (Exception ex)
            {
                LogUtil.Error($"{nameof(UsbPrintBroadcastReceiver)}->{nameof(UnRegister)} error", ex);
            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            string action = intent.Action;
            // The device extra is read for every action but is only used in the attach branch.
            var usbDevice = intent.GetParcelableExtra(UsbManager.ExtraDevice) as UsbDevice;
            // Fixed at 14 here, unlike the other toasts, which go through
            // ObjectExtend.TryParseDoubleForIdiom.
            float fontSize = 14f;
            if (ACTION_USB_PERMISSION.Equals(action))
            {
                if (intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false))
                {
                    // OnReceive of a receiver registered this way runs on the main thread, so the
                    // toast is shown without MainThread marshalling.
                    CommunityToolkit.Maui.Alerts.Toast.Make("USB设备已授权", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                }
                else
                {
                    CommunityToolkit.Maui.Alerts.Toast.Make("USB设备被拒绝", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                }
            }
            else if (UsbManager.ActionUsbDeviceDetached == action)// USB拨出事件
            {
                CommunityToolkit.Maui.Alerts.Toast.Make("USB设备已拨出", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
            }
            else if (UsbManager.ActionUsbDeviceAttached == action)// USB设备插入事件
            {
                // Set once a bulk OUT endpoint is found; the inner break leaves the endpoint loop
                // and this check ends the interface loop.
                bool usbPrinter = false;
                for (int i = 0; i < usbDevice.InterfaceCount; i++)
                {
                    if (usbPrinter)
                    {
                        break;
                    }
                    var usbInterface = usbDevice.GetInterface(i);
                    if (usbInterface.InterfaceClass == UsbClass.ClassPrinter)// 查找打印机接口
                    {
                        for (int x = 0; x < usbInterface.EndpointCount; x++)
                        {
                            var ep = usbInterface.GetEndpoint(x);
                            if (ep.Type == UsbAddressing.TransferBulk && ep.Direction == UsbAddressing.Out)
                            {
                                usbPrinter = true;
                                break;
                            }
                        }
                    }
                }
                if (usbPrinter)
                {
                    CommunityToolkit.Maui.Alerts.Toast.Make("新USB打印机插入", CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
                    // DeviceName is passed because USBPrinter uses it as its lookup key and
                    // PrinterFactory uses it as its cache key.
                    _deviceAttachedCallback?.Invoke(usbDevice.DeviceName);
                }
            }
        }
    }
}
