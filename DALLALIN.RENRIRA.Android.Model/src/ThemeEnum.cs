namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     系统目前有三套主题
/// </summary>
public enum ThemeEnum
{
    /// <summary>
    /// Three themes, 0 to 2.
    /// </summary>
    默认主题 = 0,
    蓝色主题 = 1,
    黑色主题 = 2
}
