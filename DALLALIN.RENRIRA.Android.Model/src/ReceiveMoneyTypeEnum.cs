/*
 * Collection channels 1–4 after None (0): Alipay, WeChat, UnionPay and stored-value card.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum ReceiveMoneyTypeEnum
{
    None = 0,
    支付宝 = 1,
    微信 = 2,
    银联云闪付 = 3,

    /// <summary>
    ///     会员卡类别已存在储值类别
    /// </summary>
    储值卡 = 4
}
