namespace DALLALIN.RENRIRA.Android.Model.Consts;

/// <summary>
/// 促销状态
/// </summary>
public enum PromotionState
{
    INVALID = 0,
    ACTIVITY = 1
}

/// <summary>
/// 促销模式（与 PromotionTicket.ScopeType 比较，01 全部即整单）
/// </summary>
public static class PromotionMode
{
    public const string ORDER = "01";
}

/// <summary>
/// 数量上限比较方式
/// </summary>
public enum FU
{
    LessThan = 0,
    LessThanEqual = 1
}
