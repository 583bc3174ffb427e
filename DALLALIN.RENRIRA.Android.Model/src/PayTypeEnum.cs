/*
 * Payment method codes 0–12 in one unbroken run, with None as 0.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum PayTypeEnum
{
    None = 0,
    扫码支付 = 1,
    银联云闪付 = 2,
    现金 = 3,
    抹零 = 4,
    银行卡 = 5,
    代金券 = 6,
    积分付款 = 7,
    礼品卡 = 8,
    会员零钱 = 9,
    自定义 = 10,
    其他 = 11,
    储值卡 = 12
}
