/*
 * On-screen keyboard layouts 1–5; 上大写, 下小写 and 符号 alias 2, 3 and 5.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum KeyboardType
{
    中文 = 1,
    大写英文 = 2,
    小写英文 = 3,
    数字 = 4,
    字符 = 5,
    // 调用方使用的名称（同值别名或新值）
    上大写 = 大写英文,
    下小写 = 小写英文,
    符号 = 字符,

}
