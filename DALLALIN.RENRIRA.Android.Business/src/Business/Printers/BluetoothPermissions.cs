using Android;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace DALLALIN.RENRIRA.Android.Business.Printers
{
    /// <summary>
    /// MAUI permission that asks for the Bluetooth permissions matching the device's Android
    /// version.
    /// </summary>
    public class BluetoothPermissions : Permissions.BasePlatformPermission
    {
#if ANDROID
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
            => GetRequiredPermissions();
#endif

        (string androidPermission, bool isRuntime)[] GetRequiredPermissions()
        {
            var items = new List<string>();

            // Android 12 and later use the split BluetoothScan and BluetoothConnect permissions;
            // older versions use Bluetooth and BluetoothAdmin.
            if (DeviceInfo.Version.Major >= 12)
            {
                items.Add(Manifest.Permission.BluetoothScan);
                items.Add(Manifest.Permission.BluetoothConnect);
            }
            else
            {
                items.Add(Manifest.Permission.Bluetooth);
                items.Add(Manifest.Permission.BluetoothAdmin);
            }
            var _items = new List<(string androidPermission, bool isRuntime)>();
            foreach ( var item in items )
            {
                // Every entry is marked as a runtime permission.
                _items.Add(new(item,true));
            }
            return _items.ToArray();
        }

      
    }
}
