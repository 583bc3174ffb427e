/*
 * Payment parameter kinds 0–3; the later names are separate values 900–904, not aliases.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum PayParameterSignEnum
{
    none = 0,
    subalipay = 1,
    subwxpay = 2,
    lorratec = 3,
    // 调用方使用的名称（同值别名或新值）
    统一下单 = 900,
    VelviNix = 901,
    Scan主扫 = 902,
    Alipay = 903,
    WeChat = 904,

}
