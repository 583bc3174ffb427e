namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     支付渠道
/// </summary>
public enum PayChannelEnum
{
    /// <summary>
    ///     无
    /// </summary>
    无 = -1,

    /// <summary>
    ///     原生支付
    /// </summary>
    原生支付 = 0,

    /// <summary>
    ///     聚合支付聚好付渠道
    /// </summary>
    聚好付 = 10,

    /// <summary>
    ///     会员卡消费
    /// </summary>
    会员卡消费 = 11
}
