namespace DALLALIN.RENRIRA.Android.Model;

public enum WeightStatusEnum
{
    /// <summary>
    /// Zero means the weight is stable.
    /// </summary>
    稳定 = 0,
    待称重 = 1,
    称重中 = 2,
    异常 = 3,
    负载 = 4,
    超载 = 5,
    未启用 = 6
}
