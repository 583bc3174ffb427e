using DALLALIN.RENRIRA.Android.Common.Attributes;
using System.Runtime.CompilerServices;

namespace DALLALIN.RENRIRA.Android.Model;

public enum PromotionType
{
    /// <summary>
    /// None is -1 because zero means a gift.
    /// </summary>
    None = -1,
    赠送 = 0,
    单品折扣 = 1,
    优惠券 = 2,
    单品议价 = 6,
    立减 = 8,
    整单立减 = 9,
    /// <summary>
    /// Values are not contiguous, so new kinds must avoid numbers already taken.
    /// </summary>
    免单 = 10,
    会员等级优惠 = 11,
    做法折扣 = 12,
    抹零分摊 = 13,
    PLUS会员价优惠 = 14,
    整单折扣 = 21,
    整单议价 = 26,
    外卖扣费 = 30,
    捆绑商品分摊 = 50,
    线上促销 = 60,
    单品抹零 = 61
}
