/*
 * Scan-pay background choices run 0 to 7; every caller name aliases one of them and adds no new
 * value.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
using DALLALIN.RENRIRA.Android.Model;
namespace DALLALIN.RENRIRA.Android.Model;

public enum ScanPayBgEnum
{
    /// <summary>
    /// Zero is the default background.
    /// </summary>
    默认 = 0,
    会员卡 = 1,
    支付宝 = 2,
    微信 = 3,
    成功 = 4,
    失败 = 5,
    超时 = 6,
    银联云闪付 = 7,
    // 调用方使用的名称（同值别名或新值）
    Init = 默认,
    /// <summary>
    /// Init and Paying both read back as 默认.
    /// </summary>
    Paying = 默认,
    Succ = 成功,
    Fail = 失败,
    Disconnection = 超时,

}
