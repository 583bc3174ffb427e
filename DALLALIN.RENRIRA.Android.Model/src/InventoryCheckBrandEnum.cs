namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     盘点设备类型
/// </summary>
public enum InventoryCheckBrandEnum
{
    /// <summary>
    /// Zero means no supported device.
    /// </summary>
    None = 0, //暂不支持
    JW100 = 1
}
