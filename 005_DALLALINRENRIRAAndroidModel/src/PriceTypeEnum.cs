namespace DALLALIN.RENRIRA.Android.Model;

public enum PriceTypeEnum
{
    /// <summary>
    /// Zero is the retail price, so an unset price type reads as retail.
    /// </summary>
    零售价 = 0,
    会员价 = 1,
    进价 = 2,
    最低售价 = 3,
    配送价 = 4,
    批发价 = 5,
    外送价 = 6,
    成本价 = 7
}
