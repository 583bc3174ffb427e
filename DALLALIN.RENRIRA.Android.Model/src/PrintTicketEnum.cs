/*
 * Printable document kinds in numeric bands: counter documents 1–7, member slips 20–32 plus 306,
 * takeout 40–42, reports 50–58, labels 100–102, picking and dispatch 300–305 and 307, and further
 * kinds 902–917. Only None, 结账单 and 交班单 carry a Mark attribute.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;

namespace DALLALIN.RENRIRA.Android.Model;

public enum PrintTicketEnum
{
    [Mark("None")] None = 0,

    [Mark("jiezhangdan")] 结账单 = 1,

    [Mark("jiaobandan")] 交班单 = 2,
    收银报表 = 3,
    退款单 = 4,
    寄存单 = 5,
    挂单 = 6,
    快速盘点单 = 7,

    //会员单
    会员开户单 = 20,
    会员卡充值 = 21,
    会员卡补换单 = 22,
    会员卡券核销单 = 23,
    会员退卡余额单 = 24,
    积分兑换单 = 25,
    会员计次充值 = 26,
    会员计次消费 = 27,
    会员兑换礼品 = 28,
    会员兑换储值 = 29,
    会员卡退卡 = 30,
    会员卡换卡 = 31,
    购买PLUS会员 = 32,
    会员卡错冲小票 = 306,


    //外卖订单
    美团外卖小票 = 40,
    饿了么外卖小票 = 41,
    微信订单小票 = 42,

    //报表
    综合统计报表 = 50,
    菜品分析报表 = 51,
    菜类分析报表 = 52,
    退菜报表 = 53,
    赠菜报表 = 54,
    支付明细报表 = 55,
    餐台统计报表 = 56,
    交班补打 = 57,
    营业日报 = 58,


    //标签
    包装价签 = 100,

    水吧贴杯签 = 101,

    价格标签 = 102,
    //拣货单

    拣货小票 = 300,
    /// <summary>
    /// 拣货标签, 出库单 and 配送退货单 auto-number to 301–303, right below the explicit 要货单 = 304.
    /// </summary>
    拣货标签,
    出库单,
    配送退货单,


    //调拨单
    要货单 = 304,
    批发订单 = 305,

    报损单 = 307,
    // 调用方使用的名称（同值别名或新值）
    Checkout = 907,
    Sale = 911,
    PrintOrder = 912,
    ShiftOrder = 915,
    SaleType退货单 = 917,
    FreightTicket = 902,
    厨打 = 903,
    叫号 = 904,
    JYCX_T37040 = 905,

}
