/*
 * Module layout areas 1–6 plus separate codes 900–904; System aliases fixemain (903).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum ModuleArea
{
    快捷 = 1,
    结账 = 2,
    更多 = 3,
    其他 = 4,
    支付 = 5,
    支付方式 = 6,
    // 调用方使用的名称（同值别名或新值）
    Cashier = 904,
    fixemain = 903,
    shortcutcls = 902,
    Left = 900,
    System = fixemain,

}
