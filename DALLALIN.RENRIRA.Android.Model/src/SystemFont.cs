/*
 * System font sizes 1–10. The names from 较小 onward are separate values 912–926, not aliases, and 0
 * has no name.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum SystemFont
{
    小字 = 1,
    正常 = 2,
    大字 = 3,
    超大 = 4,
    小字加粗 = 5,
    正常加粗 = 6,
    大字加粗 = 7,
    超大加粗 = 8,
    巨无霸 = 9,
    巨无霸加粗 = 10,
    // 调用方使用的名称（同值别名或新值）
    较小 = 912,
    大 = 915,
    特大 = 917,
    较小加粗 = 921,
    大加粗 = 924,
    特大加粗 = 926,

}
