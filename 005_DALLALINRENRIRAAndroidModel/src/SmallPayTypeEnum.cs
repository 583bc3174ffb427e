namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     会员卡小额充值充值配置类型
/// </summary>
public enum SmallPayTypeEnum
{
    /// <summary>
    /// Zero is FirstWhole.
    /// </summary>
    FirstWhole = 0,
    FirstSmallChange = 1
}
