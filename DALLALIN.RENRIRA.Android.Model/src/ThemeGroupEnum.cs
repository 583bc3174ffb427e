namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     主题所属分组
/// </summary>
public enum ThemeGroupEnum
{
    /// <summary>
    /// Groups run 0 to 4.
    /// </summary>
    PayForm = 0, //收银窗口主题分组

    CashierMain = 1, //收银窗口主题分组

    DefaultMain = 2, //主页主题分组

    OtherForm = 3, //其他窗口主题分组

    TakeoutOrderControl = 4 //外卖订单控件主题分组
}
