/*
 * Group-buy order states from NONE (-2) up to 5. 待收货 and 已完成 are aliases of 已发货 (2) and 已收货 (3).
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;

namespace DALLALIN.RENRIRA.Android.Model;

public enum GroupbyOrderStatus
{
    NONE = -2,

    初始 = 0,

    已付款 = 1,

    已发货 = 2,

    已收货 = 3,

    已评价 = 4,

    已退款 = 5,
    // 调用方使用的名称（同值别名或新值）
    待收货 = 已发货,
    已完成 = 已收货,

}
