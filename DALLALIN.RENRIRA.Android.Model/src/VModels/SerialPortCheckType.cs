namespace DALLALIN.RENRIRA.Android.Model.VModels;

/// <summary>
///     串口校验方式
/// </summary>
public enum SerialPortCheckType
{
    /// <summary>
    /// Zero is no parity.
    /// </summary>
    无校验 = 0, //暂不支持
    奇校验 = 1,
    偶校验 = 2
}
