/*
 * Shift business types: NONE is -1, sales are 0–2, and recharge-style purchases are 10–14.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum ShiftBusinessType
{
    NONE = -1,

    POS销售 = 0,

    微店销售 = 1,

    会员退卡 = 2,

    充值 = 10,

    计次充值 = 11,

    购买PLUS = 12,

    购买礼品卡 = 13,

    会员零钱 = 14
}
