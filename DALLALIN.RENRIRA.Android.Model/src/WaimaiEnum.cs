/*
 * Takeout channels 0–4; TakeoutOrder aliases 微商店 (2).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum WaimaiEnum
{
    美团外卖 = 0,
    饿了么 = 1,
    微商店 = 2,
    拼团 = 3,
    积分兑换 = 4,
    // 调用方使用的名称（同值别名或新值）
    TakeoutOrder = 微商店,

}
