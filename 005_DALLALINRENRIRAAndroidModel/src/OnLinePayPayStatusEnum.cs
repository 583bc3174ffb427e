namespace DALLALIN.RENRIRA.Android.Model;

public enum OnLinePayPayStatusEnum
{
    /// <summary>
    /// Zero is the initial state before a result.
    /// </summary>
    初始 = 0,
    成功 = 1,
    失败 = 2
}
