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
    会员卡消费 = 11,
    // 调用方使用的名称（同值别名或新值）
    None = 无,
    N = 无,
    UNKNOW = 无,
    Unknown = 无,
    AggregatePay = 聚好付,
    LORRATEC = 聚好付,
    会员卡 = 会员卡消费,
    MemberCard = 会员卡消费,
    银豹 = 900,
    百富ScanPayV3 = 聚好付, // 扫码支付弹窗(ScanPayDialogComp)经聚好付网关收款，退款按聚好付通道原路退回

}
