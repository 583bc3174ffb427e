/*
 * Takeout return states 0–6, auto-numbered from NONE; 退货退款已审核 aliases 待退回 (2).
 */
namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     外卖退货状态
/// </summary>
public enum TakeoutOrderReturnStatus
{
    NONE = 0,
    新建,
    待退回,
    已退回待处理,
    退货完成,
    已取消,
    商家驳回,
    // 调用方使用的名称（同值别名或新值）
    无退单 = NONE,
    退单确认 = 已退回待处理,
    退货退款已审核 = 待退回,
    退单完成 = 退货完成,

}
