/*
 * Takeout alert sounds 0–4. WeidianOrder equals 微店新订单 (4), and NewWaimaiOrder is 900.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum WaimaiSoundEnum
{
    美团新订单 = 0,
    美团取消订单 = 1,
    饿了么新订单 = 2,
    饿了么取消订单 = 3,
    微店新订单 = 4,
    // 调用方使用的名称（同值别名或新值）
    WeidianOrder = 微店新订单,
    NewWaimaiOrder = 900,

}
