/*
 * Secondary-screen notices. The members without values auto-number 0–13 in declaration order, so
 * moving one changes every later value. The alias block maps many names onto a few codes: ORDER,
 * orderItem, updateOrder, ActionOrder and SUMMARY all equal RefreshListAmount (914), and
 * OrderItem, AddItem and NewProduct equal ChangeOrderItem (908).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum ViceNotifyType
{
    CREATEORDER, //设置新订单
    CLEARALLITEMS, //清除明细,恢复欢迎界面
    DELETESINGLEITEM, //删除单品
    ADDORDERITEM, //添加明细商品并添加动画效果
    FINISHEDORDER, //订单完结
    UPDATEORDERITEM, //修改明细商品
    UPDATEORDERALLITEM, //修改所有明细商品
    BATCHADDORDERITEM, //批量添加明细
    UPDATESUMMARY, //更新订单合计
    UPDATEMEMBERINFO, //更新会员信息
    SHOWPAYSCANCODE, //显示会员卡支付二维码
    CLOSEPAYSCANCODE, //关闭会员卡支付二维码

    SHOWMARKETPAYSCANCODE,//显示市场码二维码
    /// <summary>
    /// CLOSEMARKETPAYSCANCODE = 13, the last implicit value.
    /// </summary>
    CLOSEMARKETPAYSCANCODE,
    // 调用方使用的名称（同值别名或新值）：收银/结账发出的名称指向副屏（SecondaryIndexPage）处理的名称
    AddOrder = 902,
    ChangeOrderItem = 908,
    ChangeOrderItemAmount = 911,
    RefreshListAmount = 914,
    ORDER = RefreshListAmount,
    CLEAN = AddOrder,
    DeleteItem = ChangeOrderItemAmount,
    AddItem = ChangeOrderItem,
    NewProduct = ChangeOrderItem,
    OrderItem = ChangeOrderItem,
    orderItem = RefreshListAmount,
    updateOrder = RefreshListAmount,
    ActionOrder = RefreshListAmount,
    SUMMARY = RefreshListAmount,
    ChangeGiftAmount = 916,
    RefreshListAndGift = 917,
    MEMBER = 918,
    ORDER_QRCODE = 919,
    首页显示 = RefreshListAndGift,
    首页聚焦扫码 = 901,
//关闭市场码二维码
}
