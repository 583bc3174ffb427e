/*
 * Hot-key business groups 1–4. Cashier, CASHIER and Sale all equal 收银 (1), while single and
 * SettleKeyPlus through CashierFeatureButton are separate codes: 900 and 905–908.
 */
namespace DALLALIN.RENRIRA.Android.Model.DataModels;

/// <summary>
///     热键业务分组
/// </summary>
public enum HookKeyGroupEnum
{
    收银 = 1,
    收银结账 = 2,
    通用 = 3,
    会员 = 4,
    // 调用方使用的名称（同值别名或新值）
    Cashier = 收银,
    CASHIER = 收银,
    Sale = 收银,
    FuncKey = 907,
    CashierFeatureButton = 908,
    Settle = 收银结账,
    SettleKey = 906,
    SettleKeyPlus = 905,
    CHECKOUT = 收银结账,
    Base = 通用,
    single = 900,

}
