/*
 * Promotion kinds are stored as numbers. The base kinds run -1 to 61 with gaps, and the caller
 * names either alias them or take values from 900 up.
 */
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
    单品抹零 = 61,
    // 调用方使用的名称（同值别名或新值）
    RecommendCoupon = 936,
    OrderMember = 935,
    ManualMaling = 932,
    BINDING_SHARE = 933,
    PromotionContract = 900,
    WetCent = 934,
    /// <summary>
    /// ZJTJ aliases Offline, which is declared further down; C# allows the forward reference, so
    /// ZJTJ is 927.
    /// </summary>
    ZJTJ = Offline,
    proprice = 902,
    comprice = 903,
    special_price = 904,
    SeasonPrice = 905,
    /// <summary>
    /// This resolves to 908 through Steelyard, the same value CustomerOrder gets.
    /// </summary>
    WeightProductSpecialPrice = Steelyard,
    Weige = 907,
    Steelyard = 908,
    Price = 909,
    PromotionItem = 911,
    COMBO_BTOB = 912,
    Combine = 913,
    BargainCombination = 914,
    POINT_DEDUCT = 915,
    Integral1 = 916,
    Integral2 = 917,
    Discount1 = 918,
    Discount2 = 919,
    MemberSinglePrice = 920,
    ordinaryVipReduce = 921,
    openmembercard = 922,
    Manual = 923,
    PartRetailAdvancePayment = 924,
    // 以秤内价格为准：OrderBusiness.CalculateItem 与单品议价一样以此名称计算议价
    CustomerOrder = Steelyard,
    Offline = 927,
    WechatOrder = 928,
    TryPlay = 929,
    培训金额 = 930,
    _11 = 931,

}
