/*
 * Order payment states 0 to 3, plus caller names that reuse those values.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderPaymentStatus
{
    /// <summary>
    /// Zero means unpaid.
    /// </summary>
    未付款 = 0,
    已付款 = 1,
    部分付款 = 2,
    付款失败 = 3,
    // 调用方使用的名称（同值别名或新值）
    None = 未付款,
    UNPAID = 未付款,
    PAID = 已付款,
    Payed = 已付款,
    Success = 已付款,
    succeeded = 已付款,
    Finished = 已付款,
    Error = 付款失败,
    PaymentBlocked = 付款失败,
    /// <summary>
    /// Refund is its own value, not an alias.
    /// </summary>
    Refund = 900,

}
