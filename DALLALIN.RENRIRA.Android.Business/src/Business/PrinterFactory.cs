/*
 * Keeps one shared Printer per device key (USB device name, serial port name, Bluetooth name or IP
 * address) in a static map, and hands back the cached instance, creating it on first request.
 * GetPrinter parses the item's Port text to choose the getter and which PrinterItem field becomes
 * the key. GetTempPrinter builds a fresh, uncached instance the same way. RegisterUsbReceive wires
 * a USB broadcast receiver whose attach callback is UsbInitPrinter, so a newly plugged printer is
 * cached before anyone asks for it. UnRegister undoes the registration and closes every cached
 * printer.
 */
using Android.Content;
using Microsoft.Maui.ApplicationModel;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class PrinterFactory
    {
        /// <summary>
        /// The first instance has no callback and is never registered; RegisterUsbReceive replaces
        /// it. If UnRegister runs before that, the receiver's own UnRegister catches and logs the
        /// failure.
        /// </summary>
        private static UsbPrintBroadcastReceiver? usbReceiver = new UsbPrintBroadcastReceiver();

        /// <summary>
        /// Keys of all port types share this one map, and the first printer added under a key is
        /// the one returned for it.
        /// </summary>
        private static Dictionary<string, Printer> printers = new Dictionary<string, Printer>();

        public static void RegisterUsbReceive()
        {
            // 注册USB打印机接收广播
            usbReceiver = new UsbPrintBroadcastReceiver(UsbInitPrinter);
            usbReceiver.Register();
        }

        public static void UnRegister()
        {
            // 销毁时取消注册
            usbReceiver!.UnRegister();
            // Printers are closed but left in the map, so a later getter returns these same
            // instances.
            printers.Values.ToList().ForEach(t =>
            {
                t.Close();
            });
        }

        public static void UsbInitPrinter(string deviceName)
        {
            // The USBPrinter constructor throws when the name is blank or no matching device is
            // attached; the error is logged and toasted, nothing is cached, and GetUsbPrinter then
            // returns null.
            try
            {
                // 构建打印机连接描述
                if (printers.ContainsKey(deviceName))
                {
                    // Repeated attach broadcasts or repeated GetUsbPrinter calls for one device do
                    // not build a second printer.
                    return;
                }
                USBPrinter usbPrinter = new USBPrinter(deviceName);
                printers.Add(deviceName, usbPrinter);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "InitPrinter");
                Alert(ex.Message);
            }
        }

        /// <summary>
        /// 获取串口打印机
        /// </summary>
        public static Printer GetSerialPrinter(string deviceName, int baudrate)
        {
            // The baud rate only matters on first creation; a later call with another rate gets
            // the cached instance with the first rate.
            if (!printers.ContainsKey(deviceName))
            {
                SerialPortPrinter printer = new SerialPortPrinter(deviceName, baudrate);
                printers.Add(deviceName, printer);
            }
            return printers[deviceName];
        }

        public static Printer? GetUsbPrinter(string deviceName)
        {
            // Relies on UsbInitPrinter swallowing failures, so null here means the device was not
            // found or construction failed.
            UsbInitPrinter(deviceName);
            return printers.ContainsKey(deviceName) ? printers[deviceName] : null;
        }

        public static Printer GetBluetoothPrinter(string deviceName)
        {
            if (!printers.ContainsKey(deviceName))
            {
                BluetoothPrinter printer = new BluetoothPrinter(deviceName);
                printers.Add(deviceName, printer);
            }
            return printers[deviceName];
        }

        public static Printer GetNetPrinter(string ip)
        {
            if (!printers.ContainsKey(ip))
            {
                NetPrinter printer = new NetPrinter(ip, 9100);
                printers.Add(ip, printer);
            }
            return printers[ip];
        }

        public static Printer? GetPrinter(PrinterItem printer)
        {
            try
            {
                // Enum.Parse throws on a null or unknown Port text; the catch turns that into
                // null. A parsed value outside the four branches falls through to the final null.
                PrintPortType printPortType = (PrintPortType)Enum.Parse(typeof(PrintPortType), printer.Port);
                if (printPortType == PrintPortType.USB)
                {
                    return GetUsbPrinter(printer.DriverName);
                }
                else if (printPortType == PrintPortType.NET)
                {
                    return GetNetPrinter(printer.IpAddress);
                }
                else if (printPortType == PrintPortType.SerialPort)
                {
                    // The baud rate is fixed at 19200 here rather than taken from the item.
                    return GetSerialPrinter(printer.SerialPort, 19200);
                }
                else if (printPortType == PrintPortType.Bluetooth)
                {
                    return GetBluetoothPrinter(printer.DriverName);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("获取打印机错误", ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Unlike GetPrinter, nothing is cached or caught: parse and constructor exceptions reach
        /// the caller. The caller owns the returned instance, which UnRegister never closes.
        /// </summary>
        public static Printer? GetTempPrinter(PrinterItem printer)
        {
            PrintPortType printPortType = (PrintPortType)Enum.Parse(typeof(PrintPortType), printer.Port);
            if (printPortType == PrintPortType.USB)
            {
                return new USBPrinter(printer.DriverName);
            }
            else if (printPortType == PrintPortType.NET)
            {
                return new NetPrinter(printer.IpAddress, 9100);
            }
            else if (printPortType == PrintPortType.SerialPort)
            {
                return new SerialPortPrinter(printer.SerialPort, 19200);
            }
            else if (printPortType == PrintPortType.Bluetooth)
            {
                return new BluetoothPrinter(printer.DriverName);
            }
            return null;
        }

        /// <summary>
        /// Runs as fire-and-forget. The toast is marshalled to the main thread, with its font size
        /// taken from 14 through ObjectExtend.TryParseDoubleForIdiom.
        /// </summary>
        protected static async void Alert(string msg)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                ObjectExtend.TryParseDoubleForIdiom(14, out var fontSize);
                await CommunityToolkit.Maui.Alerts.Toast.Make(msg, CommunityToolkit.Maui.Core.ToastDuration.Long, fontSize).Show();
            });
        }
    }
}
