namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 枚举扩展（以 using static 引入）
    /// </summary>
    public static class EnumExtensions
    {
    }
}
