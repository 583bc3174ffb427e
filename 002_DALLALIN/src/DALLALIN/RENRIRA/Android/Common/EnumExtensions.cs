namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 枚举扩展（以 using static 引入）
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// 下一个枚举成员（按定义顺序，最后一个之后回到第一个）
        /// </summary>
        public static T Next<T>(this T value) where T : struct, Enum
        {
            var values = Enum.GetValues<T>();
            var index = Array.IndexOf(values, value);
            return values[(index + 1) % values.Length];
        }
    }
}
