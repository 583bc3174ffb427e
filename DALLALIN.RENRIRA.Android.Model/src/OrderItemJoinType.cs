/*
 * How an order line was added: NONE = -1, entry methods 0–4, and further kinds 900–908. Aliases
 * such as 赠品 and PromotionGift equal Gift (900), and Fold equals Merge (903).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderItemJoinType
{
    NONE = -1,
    触摸点击 = 0,
    扫描条码 = 1,
    扫描金额码 = 2,
    扫描数量码 = 3,
    系统自动添加 = 4,
    // 调用方使用的名称（同值别名或新值）
    Manual = 触摸点击,
    Inquire = 触摸点击,
    QuickCode = 触摸点击,
    PLU = 触摸点击,
    ScanCode = 扫描条码,
    Gift = 900,
    赠品 = Gift,
    PromotionGift = Gift,
    Package = 901,
    Binding = 902,
    OrderTyingLink = Binding,
    Merge = 903,
    Fold = Merge,
    FixPrice = 904,
    UnitPriceJoin = 905,
    Split = 906,
    SplitAdd = Split,
    WeightUpdate = 907,
    加一1进2剩余 = 908,

}
