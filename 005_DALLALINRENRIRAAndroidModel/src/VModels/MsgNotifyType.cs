namespace DALLALIN.RENRIRA.Android.Model.VModels;

/// <summary>
///     代码消息通知
/// </summary>
public enum MsgNotifyType
{
    /// <summary>
    /// No explicit values; they are 0 to 2 by position.
    /// </summary>
    微店订单_新单,
    微店订单_接单,
    微店订单_退单
}
