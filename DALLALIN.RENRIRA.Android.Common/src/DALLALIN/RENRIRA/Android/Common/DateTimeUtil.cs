/*
 * Converts between DateTime values and Unix-epoch timestamps in seconds, milliseconds or ticks,
 * and computes the start and end of the week, month, quarter or year around a date. It also
 * formats the current time, names weekdays in Chinese and renders a time as relative text. Each
 * method is static and independent; the only shared state is the read-only weekday array. The
 * epoch base is handled differently from method to method: some use UTC, some leave it unspecified
 * and some convert it to China Standard Time. Callers must pair each conversion with its matching
 * reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Common
{
   public static class DateTimeUtil
    {
        public static long GetTimeStamp(DateTime dateTime)
        {
            // The epoch here has Unspecified kind and nothing is converted, so a local time gives
            // seconds on the local clock; the fraction of a second is truncated.
            TimeSpan ts = (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, 0));
            return (long)ts.TotalSeconds;
        }
        /// <summary>
        /// 时间戳转换成本地时间
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(string seconds)
        {
            var time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The string is parsed as a double and added as milliseconds to a UTC epoch, then
            // converted to the device's zone.
            return time.AddMilliseconds(Convert.ToDouble(seconds)).ToLocalTime();
        }

        /// <summary>
        /// Indexed by DayOfWeek, where Sunday is 0.
        /// </summary>
        static string[] weekdays = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };

        //转换特定格式的时间
        public static DateTime ConvertLongDateTime(string timeStamp)
        {
            DateTime d = DateTime.SpecifyKind(new DateTime(1970, 1, 1, 0, 0, 0, 0), DateTimeKind.Local);
            // Appending four zeros multiplies by 10000 and turns milliseconds into ticks: "1500"
            // becomes 15000000 ticks, which is 1.5 s. A non-numeric string throws.
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            return d.Add(toNow);
        }

        /// <summary>
        /// 将C#的时间转换成毫秒的时间戳
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long GetTimeStampMilliSecond(DateTime dateTime)
        {
            // DateTime.MinValue maps to 0 instead of a large negative number.
            if (dateTime == DateTime.MinValue)
                return 0;
            // Eight hours are taken off first, so the input is read as UTC+8 wall time. The cast
            // truncates to whole seconds before the multiplication by 1000, so 1970-01-01
            // 08:00:01.750 gives 1000.
            TimeSpan ts = (dateTime.AddHours(-8) - new DateTime(1970, 1, 1, 0, 0, 0, 0));
            return (long)ts.TotalSeconds * 1000;
        }

        /// <summary>
        /// Utc 转本地时间
        /// </summary>
        /// <param name="second"></param> 
        /// <returns></returns>
        public static DateTime GetDateTimeForLocal(long second) 
        {
            // The epoch is Unspecified and nothing is converted, so the result reads on the UTC
            // clock but carries no kind.
            var dtStart = new DateTime(1970, 1, 1,0,0,0);  
            return dtStart.AddSeconds(second);
        }
        /// <summary>
        /// Utc 转本地时间
        /// </summary>
        /// <param name="millisecond"></param> 
        /// <returns></returns>
        public static DateTime GetDateTimeForLocalMillisecond(long millisecond)
        {
            var dtStart = new DateTime(1970, 1, 1, 0, 0, 0);
            return dtStart.AddMilliseconds(millisecond);
        }
        /// <summary>
        /// Utc 转时间
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(long second)
        {
           // ConvertTime treats the Unspecified epoch as local time. The base therefore moves by
           // the gap between the device's zone and China Standard Time: it stays at 00:00 on a
           // UTC+8 device and becomes 08:00 on a UTC device.
           return TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1),
            TimeZoneInfo.FindSystemTimeZoneById("China Standard Time")).AddSeconds(second);
        }
        /// <summary>
        /// Utc 转时间
        /// </summary>
        /// <param name="millisecond"></param>
        /// <returns></returns>
        public static DateTime GetDateTimeMillisecond(long millisecond)
        { 
            return TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1), 
            TimeZoneInfo.FindSystemTimeZoneById("China Standard Time")).AddMilliseconds(millisecond);
        }

        //时间区间 类型
        public enum DataTimeType
        {
            Week, Month, Season, Year,
            /// <summary>
            /// An alias with the same value as Week, so the Week case handles it.
            /// </summary>
            WEEK = Week
        }

        /// <summary>
        /// 获取时间区间的起始时间
        /// </summary>
        /// <param name="type"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DateTime GetTimeStartByType(DataTimeType type, DateTime time)
        {
            switch (type)
            {
                case DataTimeType.Week:
                    // (DayOfWeek + 6) % 7 gives Monday 0 through Sunday 6; for a Sunday it goes
                    // back 6 days to Monday. The time of day is kept in every case.
                    return time.AddDays(-(((int)time.DayOfWeek + 6) % 7));  //周一是第一天

                case DataTimeType.Month:
                    return time.AddDays(-(time.Day) + 1);  //减的差值  1号就是第一天


                case DataTimeType.Season:
                    // (Month - 1) % 3 is how far the date is into its quarter; August gives 1,
                    // which moves it back to July. The next line resets the day to the 1st, so any
                    // clamping by AddMonths does not matter.
                    var tmp = time.AddMonths(0 - (time.Month - 1) % 3);   //减掉不够的月份
                    return tmp.AddDays(-(tmp.Day) + 1); //减的差值  1号就是第一天

                case DataTimeType.Year:
                    return time.AddDays(-time.DayOfYear + 1);


                default:
                    return time.AddDays(-(((int)time.DayOfWeek + 6) % 7));  //周一是第一天
            }
        }

        /// <summary>
        /// 获取时间区间的终止时间
        /// </summary>
        /// <param name="type"></param>
        /// <param name="now"></param>
        /// <returns></returns>
        public static DateTime GetTimeEndByType(DataTimeType type, DateTime now)
        {

            switch (type)
            {
                case DataTimeType.Week:
                    // The days left until Sunday; a Sunday has offset 6, so 0 days are added.
                    return now.AddDays(6 - ((int)now.DayOfWeek + 6) % 7);  //周日是最后一天

                case DataTimeType.Month:
                    DateTime time = now.AddMonths(1);
                    // For May 31, AddMonths(1) clamps to June 30. Going back 29 days reaches June
                    // 1, and the next line steps back to May 31.
                    time = time.AddDays(-(now.AddMonths(1).Day) + 1);
                    return time.AddDays(-1); //要先加一个月 再减差值 5月31号 ，算差值的时候算成了6月1号。那么减去的差值就多了  

                case DataTimeType.Season:
                    // Moves to the last month of the quarter; August adds 3 - 1 - 1 = 1 and lands
                    // in September. The same first-of-next-month trick as in the Month case
                    // follows.
                    var tmp = now.AddMonths(3 - (now.Month - 1) % 3 - 1);   //加上剩余的月份
                    var tmp2 = tmp.AddMonths(1);
                    tmp2 = tmp2.AddDays(-(tmp.AddMonths(1).Day) + 1);
                    return tmp2.AddDays(-1); //要先加一个月 再减差值 5月31号 ，算差值的时候算成了6月1号。那么减去的差值就多了  

                case DataTimeType.Year:
                    var year = now.AddYears(1);
                    // For 2023-03-10, the next year's date has DayOfYear 70, and going back 70
                    // days reaches 2023-12-31. Feb 29 clamps to Feb 28, which still lands on Dec
                    // 31.
                    return year.AddDays(-year.DayOfYear);

                default:
                    return now.AddDays(6 - ((int)now.DayOfWeek + 6) % 7);  //周日是最后一天
            }
        }

        /// <summary>
        /// 获取当前毫秒数（时间戳）
        /// </summary>
        /// <returns></returns>
        public static long GetDateTimeMillisecondTimeStamp()
        {
            // Both operands are UTC, so the result does not depend on the device's zone; any
            // fractional milliseconds are truncated.
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))
                .TotalMilliseconds;
        }

        /// <summary>
        /// 星期MF 转换
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string Week(DateTime dateTime)
        {
            return weekdays[Convert.ToInt32(dateTime.DayOfWeek)];
        }

        /// <summary>
        /// 查询某天是 星期几
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetChineseWeekOfDay(DateTime time)
        {
            int dayOfWeek = (int)time.DayOfWeek;

            // A new dictionary is built on each call. All seven DayOfWeek values are keys, so a
            // match is always found.
            return GetWeekDays().FirstOrDefault(x => x.Key == dayOfWeek).Value;
        }

        /// <summary>
        /// 获取一周所有的日期
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, string> GetWeekDays()
        {
            return new Dictionary<int, string>()
            {
                { 0,"星期日"},
                { 1,"星期一"},
                { 2, "星期二"},
                { 3,"星期三" },
                { 4,"星期四" },
                { 5,"星期五" },
                { 6,"星期六" }
            };
        }
        /// <summary>
        /// 获取某天是 今年第几周
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static int WeekOfYear(DateTime dateTime)
        {
            var calendar = new System.Globalization.GregorianCalendar();
            // With FirstDay, week 1 is the Monday-started week that contains Jan 1; if Jan 1 is a
            // Sunday, Jan 2 is already in week 2.
            return calendar.GetWeekOfYear(dateTime, System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Monday);
        }
        /// <summary>
        /// 当前时间
        /// </summary>
        public static DateTime GetNow()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// 获取当前格式化日期
        /// </summary>
        /// <returns></returns>
        public static string GetNowFormat()
        {
            return GetNowFormat("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 获取当前格式化日期
        /// </summary>
        /// <returns></returns>
        public static string GetNowFormat(string format)
        {
            // A null format falls back to the default pattern.
            format = format ?? "yyyy-MM-dd HH:mm:ss";
            return DateTime.Now.ToString(format);
        }
        /// <summary>
        /// 获得格式化字符日期
        /// </summary>
        /// <param name="timeStamp">timeStamp</param>
        /// <param name="format">日期格式 默认为yyyy-MM-dd HH:mm:ss</param>
        /// <returns></returns>
        public static string GetFormatDateTime(string timeStamp, string format = null)
        {
            if (string.IsNullOrEmpty(timeStamp))
                return null;
            format = format ?? "yyyy-MM-dd HH:mm:ss";

            var dtStart = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1),
            TimeZoneInfo.FindSystemTimeZoneById("China Standard Time"));

            // Appending seven zeros turns seconds into ticks: "60" becomes 600000000 ticks, which
            // is one minute. Non-numeric input throws, because only null or empty input is
            // checked.
            var toNow = new TimeSpan(long.Parse($"{timeStamp}0000000"));
            return dtStart.Add(toNow).ToString(format);
        }

        /// <summary>
        /// 计算两个日期相隔的总分钟数
        /// </summary>
        /// <example>
        /// string test = "2020-11-22 16:11:22";
        /// DateTime dateTime = DateTime.Now;
        /// var x = DateTimeUtil.TotalMinutesDiff(Convert.ToDateTime(test), dateTime);
        /// Console.WriteLine("x=" + x);//x=8106.45163333333
        /// </example>
        /// <param name="dateBegin">被减数日期类型</param>
        /// <param name="dateEnd">减去的日期类型 如果dateEnd比dateBegin小取绝对值</param>
        /// <returns>相隔总分钟数</returns>
        public static double TotalMinutesDiff(DateTime dateBegin, DateTime dateEnd)
        {
            TimeSpan dateDiff = new TimeSpan(dateBegin.Ticks);
            TimeSpan dateDiff2 = new TimeSpan(dateEnd.Ticks);

            // The difference of raw Ticks ignores DateTimeKind. Duration already makes it
            // non-negative, so the result is the same whichever argument is earlier.
            TimeSpan cur2Second = dateDiff.Subtract(dateDiff2).Duration();
            return Math.Abs(cur2Second.TotalMinutes);
        }



        /// <summary>
        ///  转化成人类可读日期 
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string TransDate2Human(string date)
        {
            string result = string.Empty;
            try
            {
                var val = DateTime.Now;
                // If parsing fails, the out parameter is set to DateTime.MinValue and the earlier
                // Now is not kept, so the difference becomes very large and the date branch is
                // taken.
                DateTime.TryParse(date, out val);
                var now = DateTime.Now;
                var time = DateTimeUtil.TotalMinutesDiff(val, now);
                // The thresholds are more than 1440 minutes for a date, at least 60 for hours,
                // more than 1 for minutes, and anything else for seconds. 90 minutes gives "1小时前".
                // The difference is absolute, so future times also read as "ago".
                if (time > 24 * 60)
                {
                    result = val.ToString("MM月dd日 HH时mm分");
                }
                else if (time >= 60)
                {
                    result = string.Format("{0}小时前", (int)(time / 60));
                }
                else if (time > 1 && time < 60)
                {
                    result = string.Format("{0}分钟前", (int)(time));
                }
                else
                {
                    result = string.Format("{0}秒前", (int)((time * 60)));
                }

            }
            catch (Exception)
            {

            }
            // Any exception leaves the result as an empty string.
            return result;
        }
    }

}
