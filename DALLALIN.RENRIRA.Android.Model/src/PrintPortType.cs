namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     打印端口
/// </summary>
public enum PrintPortType
{
    /// <summary>
    ///     无
    /// </summary>
    None = 0,

    /// <summary>
    ///     串口
    /// </summary>
    串口 = 1,

    /// <summary>
    ///     USB
    /// </summary>
    USB = 3,

    /// <summary>
    ///     网口
    /// </summary>
    网口 = 4,

    /// <summary>
    ///     蓝牙
    /// </summary>
    蓝牙 = 6,
    // 调用方使用的名称（同值别名或新值）
    SerialPort = 串口,
    NET = 网口,
    Bluetooth = 蓝牙,

}
