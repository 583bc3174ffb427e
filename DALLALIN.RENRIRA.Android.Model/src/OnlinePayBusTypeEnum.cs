/*
 * Online payment business types. 购买礼品卡 and 购买PLUS会员 share 6, so they compare equal, while 会员卡支付,
 * 在线商城储值卡充值 and 在线商城前台 take 900–902.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum OnLinePayBusTypeEnum
{
    销售 = 0,
    会员充值 = 1,
    消费积分独立充值 = 2,
    销售退款 = 3,
    消费积分独立退款 = 4,
    会员计次充值 = 5,
    购买PLUS会员 = 6,
    会员小额充值 = 7,
    购买礼品卡 = 6,
    会员充值错冲 = 8,
    换货退款 = 9,
    // 调用方使用的名称（同值别名或新值）
    Sale = 销售,
    Order = 销售,
    Cashier = 销售,
    前台 = 销售,
    在线商城前台 = 902,
    ASPosPayment = 销售,
    B = 销售,
    C = 销售,
    在线商城储值卡充值 = 901,
    会员卡支付 = 900,

}
