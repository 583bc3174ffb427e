/*
 * Product sort order with three values 0–2; every alias below maps onto one of them.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum ProductOrderByType
{
    条码 = 0,
    价格从低到高 = 1,
    价格从高到低 = 2,
    // 调用方使用的名称（同值别名或新值）
    Code = 条码,
    按条码排序 = 条码,
    Positive = 价格从低到高,
    PriceAsc = 价格从低到高,
    按售价升序排序 = 价格从低到高,
    ReverseSort = 价格从高到低,
    按售价降序排序 = 价格从高到低,

}
