/*
 * Enum helpers: step to the next member cyclically, and list distinct member names whose value is
 * below 900.
 */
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
            // The modulo wraps past the last value to index 0; e.g. with 3 values, index 2 gives
            // (2+1)%3 = 0.
            return values[(index + 1) % values.Length];
        }

        /// <summary>
        /// 页面列出的枚举名：每个值一个，不含为调用方新加的值（900 起）
        /// </summary>
        public static string[] ShowNames(this Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Where(v => Convert.ToInt64(v) < 900).Select(v => v.ToString()).Distinct().ToArray();
        }
    }
}
