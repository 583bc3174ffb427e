/*
 * Formats a DateTime as fixed-pattern text. The day-start and day-end variants keep the date and
 * write fixed time digits instead of the real time.
 */
namespace DALLALIN.RENRIRA.Android.Common
{
    public static class DateTimeExtend
    {
        public static string ToDateTimeString(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string ToDateString(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 当天开始时间 yyyy-MM-dd 00:00:00
        /// </summary>
        public static string ToDateMinString(this DateTime dt)
        {
            // The time part is literal text in the pattern, so the actual time of day never
            // appears.
            return dt.ToString("yyyy-MM-dd 00:00:00");
        }

        /// <summary>
        /// 当天结束时间 yyyy-MM-dd 23:59:59
        /// </summary>
        public static string ToDateMaxString(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd 23:59:59");
        }
    }
}
