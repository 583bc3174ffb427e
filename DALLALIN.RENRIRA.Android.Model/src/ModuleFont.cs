/*
 * Module font sizes. Default is 900, a different value from 默认 (0).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum ModuleFont
{
    默认 = 0,
    小字 = 1,
    正常 = 2,
    大字 = 3,
    // 调用方使用的名称（同值别名或新值）
    Default = 900,

}
