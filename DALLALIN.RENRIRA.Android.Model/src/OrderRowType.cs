/*
 * Row kinds on an order: 1 to 3 are the base kinds, and the extra names either alias them or take
 * values from 900.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderRowType
{
    /// <summary>
    /// Values start at 1; bundle head and bundle detail follow.
    /// </summary>
    普通 = 1,
    捆绑主 = 2,
    捆绑明 = 3,
    // 调用方使用的名称（同值别名或新值）
    Group = 捆绑主,
    group = 捆绑主,
    Binding = 捆绑主,
    Combo = 捆绑主,
    Combination = 捆绑主,
    /// <summary>
    /// Every bundle-style name here reads back as 捆绑主, never 捆绑明.
    /// </summary>
    Package = 捆绑主,
    SuitHead = 捆绑主,
    Assembly = 捆绑主,
    Gift = 900,
    Freebie = Gift,
    ProductGiveaway = Gift,
    Member = 901,
    MemberRightItem = Member,
    Remark = 902,
    Pay = 903,
    Origin = 904,
    Deleted = 905,
    删除 = Deleted,
    手工优惠 = 906,
    Discount = 907,

}
