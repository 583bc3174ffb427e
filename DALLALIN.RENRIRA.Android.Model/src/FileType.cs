/*
 * File-system entry kind; 文件 equals F (0) and 文件夹 equals D (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum FileType
{
    F = 0,
    D = 1,
    // 调用方使用的名称（同值别名或新值）
    文件夹 = D,
    文件 = F,

}
