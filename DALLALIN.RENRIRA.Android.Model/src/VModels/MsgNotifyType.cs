/*
 * In-code message notices. The three members auto-number 0–2, the aliases reuse them, and
 * UrgeOrder is separate at 900.
 */
namespace DALLALIN.RENRIRA.Android.Model.VModels;

/// <summary>
///     代码消息通知
/// </summary>
public enum MsgNotifyType
{
    微店订单_新单,
    微店订单_接单,
    微店订单_退单,
    // 调用方使用的名称（同值别名或新值）
    WeidianOrderNew = 微店订单_新单,
    NewOrder = 微店订单_新单,
    WeidianOrderAccept = 微店订单_接单,
    WeidianOrderReturn = 微店订单_退单,
    RefundApply = 微店订单_退单,
    UrgeOrder = 900,

}
