/*
 * Takeout order states from -2 to 12, with a gap at 7–10. Aliases reuse these values; for example,
 * 已接单 equals 待发货 (3) and 已发货 equals 待收货 (4).
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     外卖订单状态
/// </summary>
public enum TakeoutOrderStatus
{
    NONE = -2,
    取消订单 = -1,
    已关闭 = 0,
    待支付 = 1,
    待接单 = 2,
    待发货 = 3,
    待收货 = 4,
    已完成 = 5,
    已退单 = 6,
    待自提 = 11,
    退货申请 = 12,
    // 调用方使用的名称（同值别名或新值）
    Null = NONE,
    NoAccept = 待接单,
    已发货 = 待收货,
    已接单 = 待发货,

}
