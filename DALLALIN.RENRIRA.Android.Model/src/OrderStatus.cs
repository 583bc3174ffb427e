/*
 * Order states 0 to 6, with caller names that either alias them or take new values from 900 up.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderStatus
{
    /// <summary>
    /// Zero means awaiting payment.
    /// </summary>
    等待付款 = 0,
    已支付 = 1,
    已退单 = 2,
    已取消 = 3,
    已完成 = 4,
    部分退款 = 5,
    退单失败 = 6,
    // 调用方使用的名称（同值别名或新值）
    // 结账中：本系统的订单在结账弹窗里仍是等待付款，没有这一状态（不与等待付款同值，否则扫18位秤码会清掉正在收银的订单）
    Cashiering = 907,
    PayFail = 900,
    /// <summary>
    /// Hanging, HandOrder, Suspend and 挂单 all share 901.
    /// </summary>
    Hanging = 901,
    HandOrder = Hanging,
    Suspend = Hanging,
    挂单 = Hanging,
    Accepted = 902,
    Confirmed = Accepted,
    Send = 903,
    Bad = 904,

}
