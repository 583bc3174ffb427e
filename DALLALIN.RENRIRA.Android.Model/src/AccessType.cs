namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
/// 会员查询的来源
/// </summary>
public enum AccessType
{
    /// <summary>
    /// 收银开单
    /// </summary>
    NONE = 0,
    /// <summary>
    /// 结账会员
    /// </summary>
    CHECKOUT_MEMBER = 1
}
