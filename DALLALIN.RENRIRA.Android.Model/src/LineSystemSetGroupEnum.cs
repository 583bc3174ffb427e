/*
 * Settings groups 0–5. 商店设置 aliases SYSTEM (4), but System (901) and member (900) are separate
 * values.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum LineSystemSetGroupEnum
{
    DISPATCH = 0,
    MEMBER = 1,
    PRODUCT = 2,
    PURCHASE = 3,
    SYSTEM = 4,
    WHOLESALE = 5,
    // 调用方使用的名称（同值别名或新值）
    member = 900,
    System = 901,
    YPOS_BASEINFO = 902,
    商店设置 = SYSTEM,

}
