namespace DALLALIN.RENRIRA.Android.Model;

public enum WaimaiEnum
{
    /// <summary>
    /// Zero is Meituan takeout.
    /// </summary>
    美团外卖 = 0,
    饿了么 = 1,
    微商店 = 2,
    拼团 = 3,
    积分兑换 = 4
}
