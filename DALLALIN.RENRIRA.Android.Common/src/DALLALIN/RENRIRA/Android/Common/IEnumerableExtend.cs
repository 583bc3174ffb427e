/*
 * Collection helpers that accept null sources. A null source counts as empty, joins to an empty
 * string, chunks to an empty list and is skipped by ForEach.
 */
namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 集合扩展方法
    /// </summary>
    public static class IEnumerableExtend
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static string JoinString<T>(this IEnumerable<T> source, string separator = ",")
        {
            return source == null ? string.Empty : string.Join(separator, source);
        }

        /// <summary>
        /// 按每组 size 个分块（如按列数分行）
        /// </summary>
        public static List<List<T>> GetBlockList<T>(this IEnumerable<T> source, int size)
        {
            // Sizes below 1 are raised to 1; e.g. 5 items with size 2 give blocks of 2, 2 and 1.
            return source == null ? new List<List<T>>() : source.Chunk(Math.Max(1, size)).Select(o => o.ToList()).ToList();
        }

        public static bool AnyOne<T>(this IEnumerable<T> source)
        {
            // AnyOne is the exact negation of IsNullOrEmpty.
            return source != null && source.Any();
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null) return;
            foreach (var item in source) action(item);
        }
    }
}
