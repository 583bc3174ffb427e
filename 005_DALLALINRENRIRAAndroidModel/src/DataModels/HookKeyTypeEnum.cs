namespace DALLALIN.RENRIRA.Android.Model.DataModels;

/// <summary>
///     热键类型
/// </summary>
public enum HookKeyTypeEnum
{
    /// <summary>
    /// Values start at 1.
    /// </summary>
    菜单 = 1,
    功能 = 2
}
