/*
 * Price kinds 0–7, reused by the aliases. The exception is MemberPrice, which is 900 and so
 * differs from 会员价 (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum PriceTypeEnum
{
    零售价 = 0,
    会员价 = 1,
    进价 = 2,
    最低售价 = 3,
    配送价 = 4,
    批发价 = 5,
    外送价 = 6,
    成本价 = 7,
    // 调用方使用的名称（同值别名或新值）
    Ordinary = 零售价,
    LsPrice = 零售价,
    SALE_PRICE = 零售价,
    SalePrice = 零售价,
    MemberPrice = 900,
    PUR_PRICE = 进价,
    PurPrice = 进价,
    BatchPrice = 批发价,
    OTHER_PRICE = 外送价,

}
