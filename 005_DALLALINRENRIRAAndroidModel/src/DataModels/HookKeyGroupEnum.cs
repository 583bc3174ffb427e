namespace DALLALIN.RENRIRA.Android.Model.DataModels;

/// <summary>
///     热键业务分组
/// </summary>
public enum HookKeyGroupEnum
{
    /// <summary>
    /// Values start at 1.
    /// </summary>
    收银 = 1,
    收银结账 = 2,
    通用 = 3,
    会员 = 4,
    // 调用方使用的名称（同值别名或新值）
    Cashier = 903,
    CASHIER = 收银,
    Sale = 902,
    FuncKey = 907,
    CashierFeatureButton = 908,
    Settle = 901,
    SettleKey = 906,
    SettleKeyPlus = 905,
    CHECKOUT = 收银结账,
    Base = 904,
    single = 900,

}
