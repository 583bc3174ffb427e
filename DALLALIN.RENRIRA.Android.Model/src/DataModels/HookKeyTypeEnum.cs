/*
 * Hot-key kinds. FuncButton equals 功能 (2), and PAY equals 支付 (900).
 */
namespace DALLALIN.RENRIRA.Android.Model.DataModels;

/// <summary>
///     热键类型
/// </summary>
public enum HookKeyTypeEnum
{
    菜单 = 1,
    功能 = 2,
    // 调用方使用的名称（同值别名或新值）
    FuncButton = 功能,
    支付 = 900,
    PAY = 支付,

}
