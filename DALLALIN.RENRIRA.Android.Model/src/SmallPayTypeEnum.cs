/*
 * Two real settings, 0 and 1. Cash and FullAmount alias FirstWhole, while Auto and Human are
 * separate values 900 and 901.
 */
namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     会员卡小额充值充值配置类型
/// </summary>
public enum SmallPayTypeEnum
{
    FirstWhole = 0,
    FirstSmallChange = 1,
    // 调用方使用的名称（同值别名或新值）
    Cash = FirstWhole,
    Member = FirstSmallChange,
    FullAmount = FirstWhole,
    Auto = 900,
    Human = 901,

}
