/*
 * Image fit modes. StretchingFilling equals 填充 (0), and NoCorp equals 同比例 (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum ImageType
{
    填充 = 0,
    同比例 = 1,
    // 调用方使用的名称（同值别名或新值）
    StretchingFilling = 填充,
    NoCorp = 同比例,

}
