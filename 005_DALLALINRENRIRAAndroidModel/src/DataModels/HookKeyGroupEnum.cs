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
    会员 = 4
}
