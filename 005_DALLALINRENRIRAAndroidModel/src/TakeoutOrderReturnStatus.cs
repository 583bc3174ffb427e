namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     外卖退货状态
/// </summary>
public enum TakeoutOrderReturnStatus
{
    /// <summary>
    /// Zero means no return; the rest count on from 1.
    /// </summary>
    NONE = 0,
    新建,
    待退回,
    已退回待处理,
    退货完成,
    已取消,
    商家驳回
}
