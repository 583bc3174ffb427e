/*
 * Quote usage flag with two values; every alias maps to 未使用 (0) or 已使用 (1).
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum OnlinePayQuoteStatusEnum
{
    未使用 = 0,
    已使用 = 1,
    // 调用方使用的名称（同值别名或新值）
    未报价 = 未使用,
    None = 未使用,
    Offline = 未使用,
    待引用 = 未使用,
    已报价 = 已使用,
    Succes = 已使用,
    finsh = 已使用,
    已核销 = 已使用,

}
