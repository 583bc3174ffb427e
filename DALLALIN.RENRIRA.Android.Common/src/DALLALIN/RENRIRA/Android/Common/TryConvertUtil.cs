/*
 * Converts loosely typed values, such as database fields, into concrete types without throwing on
 * unparseable text. Each ToX first returns the default for null or DBNull; a few then cast decimal
 * and float values directly, and the rest of the cases parse value.ToString(), returning the
 * default when parsing fails. Single-argument overloads supply a fixed default. The file also has
 * truncating number-to-text helpers and a file-size formatter.
 */
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class TryConvertUtil
    {
        #region 与实际数据类型对应

        public static int ToInt(object value, int defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            int ret = 0;
            // decimal and float are cast rather than parsed, which truncates toward zero: 3.9m
            // gives 3 and -3.9m gives -3, and a decimal outside int range throws
            // OverflowException. Other types go through text, so a double 3.0 prints "3" and
            // parses, while 3.5 fails and returns defValue.
            if (value is decimal)
            {
                return (int)(decimal)value;
            }
            else if (value is float)
            {
                return (int)(float)value;
            }
            else if (!Int32.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        public static int ToInt(object obj)
        {
            // Defaults to int.MinValue, unlike StringExtend.ToInt, which defaults to 0.
            return ToInt(obj, int.MinValue);
        }

        public static uint ToUInt(object value)
        {
            return ToUInt(value, 0);
        }
        /// <summary>
        /// 无符号32位整数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static uint ToUInt(object value, uint defaultValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defaultValue;
            uint ret = 0;
            if (value is decimal)
            {
                // Casting a negative or too-large decimal to uint throws OverflowException instead
                // of returning defaultValue.
                return (uint)(decimal)value;
            }
            else if (value is float)
            {
                return (uint)(float)value;
            }
            else if (!UInt32.TryParse(value.ToString(), out ret))
                return defaultValue;
            return ret;
        }
        /// <summary>
        /// 使用byte类型小整数，0 到 255（无符号8位整数）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static byte ToTinyInt(object value, byte defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            byte ret = 0;
            // Text outside 0 to 255, or with a fraction, such as "256" or "1.0", returns defValue.
            if (!byte.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        public static long ToLong(object value,long defValue=0)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            long ret = 0;
            // Unlike ToInt64 there is no decimal or float branch, so 5.0m prints "5.0" and returns
            // defValue here but 5 from ToInt64.
            if (!long.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }
        public static long ToInt64(object value, long defValue = 0)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            long ret = 0;
            if (value is decimal)
            {
                // Same cast-first rule as ToInt, truncating toward zero.
                return (long)((decimal)value);
            }
            else if (value is float)
            {
                return (long)((float)value);
            }
            else if (!long.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        public static ulong ToUInt64(object value, ulong defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            ulong ret = 0;
            if (!ulong.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        public static sbyte ToSbyte(object value, sbyte defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            sbyte ret = 0;
            if (!sbyte.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        /// <summary>
        /// short 或 Int16:正负32768之间的16位(2字节)整数。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static short ToSmallInt(object value, short defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            short ret = 0;
            if (!short.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        public static decimal ToDecimal(object value, decimal defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            decimal ret = 0.00m;
            if (!decimal.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        public static float ToFloat(object value, float defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            float ret = 0.00f;
            if (!float.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        /// <summary>
        /// 使用short类型时，要遵守范围：-32768 到 32767
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static short ToShort(object value, short defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            short ret = 0;
            if (!short.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        /// <summary>
        /// 使用long类型时，要遵守范围：-9223372036854775808 到 9223372036854775807
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static long ToBigInt(object value, long defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            long ret = 0;
            if (!long.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        public static double ToDouble(object value, double defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            double ret = 0.0;
            if (!double.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }

        public static bool ToBool(object value, bool defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            if (value != null)
            {
                // Accepts only "true" or "false" in any case, and "1" or "0"; "yes" or " true"
                // return defValue. A boxed bool true prints "True" and so maps to true.
                if (string.Compare(value.ToString(), "true", true) == 0)
                    return true;
                if (string.Compare(value.ToString(), "false", true) == 0)
                    return false;
                if (string.Compare(value.ToString(), "1", true) == 0)
                    return true;
                if (string.Compare(value.ToString(), "0", true) == 0)
                    return false;
            }
            return defValue;
        }

        public static byte ToTinyInt(object value)
        {
            return ToTinyInt(value, 0);
        }

        public static short ToSmallInt(object value)
        {
            return ToSmallInt(value, 0);
        }

        public static decimal ToDecimal(object value)
        {
            return ToDecimal(value, 0.00m);
        }

        public static float ToFloat(object value)
        {
            return ToFloat(value, 0.0f);
        }

        public static long ToBigInt(object value)
        {
            return ToBigInt(value, 0);
        }

        public static bool ToBool(object value)
        {
            return ToBool(value, false);
        }

        public static DateTime ToDateTime(object value)
        {
            return ToDateTime(value, DateTime.MinValue);
        }
        public static string ToString(object value)
        {
            return ToString(value, string.Empty);
        }

        #endregion 与实际数据类型对应

        public static DateTime ToDateTime(object value, DateTime defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            // A dictionary must hold all seven keys with boxed int values; a missing key throws
            // KeyNotFoundException and a boxed long throws InvalidCastException.
            if (value is Dictionary<string, object>)
            {
                var dictionary = value as Dictionary<string, object>;
                var dateVal = new DateTime((int)dictionary["Year"],
                    (int)dictionary["Month"],
                    (int)dictionary["Day"],
                    (int)dictionary["Hour"],
                    (int)dictionary["Minute"],
                    (int)dictionary["Second"],
                    (int)dictionary["Millisecond"]

                );
                return dateVal;
            }

            DateTime ret = DateTime.MinValue;
            // Other values are parsed as text in the current culture; failure returns defValue,
            // not MinValue.
            if (!DateTime.TryParse(value.ToString(), out ret))
                return defValue;
            return ret;
        }
        public static string ToString(object value, string defValue)
        {
            if (value == null || Convert.IsDBNull(value))
                return defValue;
            return value.ToString();

        }

        /// <summary>
        /// decimal类型的数字截取 0全舍，1保留一位，2保留两位，3保留三位
        /// </summary>
        /// <param name="d"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static string CutDecimalWithN(decimal d, int n)
        {

            string str = d.ToString();
            // Truncates rather than rounds by cutting the text after n decimals: 3.14159 with n 2
            // has its point at 1 and length 7, at least 4, so "3.14" is kept; n 0 keeps "3".
            int nn = str.IndexOf(".");
            //小数在后没有数
            if ((nn == -1) || (str.Length < nn + n + 1))
            {
                // With no point or too few decimals, F formatting pads with zeros: 3.1 with n 2
                // gives "3.10" and 5 gives "5.00". If the culture's separator is not '.', this
                // path is always taken and rounds instead.
                str = string.Format("{0:F" + n.ToString() + "}", d);
            }
            else
            {
                int i = nn;
                if (n != 0)
                {
                    i = nn + n + 1;
                }
                str = str.Substring(0, i);
            }
            return str;
        }

        /// <summary>
        /// double类型的数字截取 0全舍，1保留一位，2保留两位，3保留三位
        /// </summary>
        /// <param name="d"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static string CutDoubleWithN(double d, int n)
        {

            // Same as CutDecimalWithN; a double printed in exponent form such as 1E-05 has no '.',
            // so it takes the F path.
            string str = d.ToString();
            int nn = str.IndexOf(".");
            //小数在后没有数
            if ((nn == -1) || (str.Length < nn + n + 1))
            {
                str = string.Format("{0:F" + n.ToString() + "}", d);
            }
            else
            {
                int i = nn;
                if (n != 0)
                {
                    i = nn + n + 1;
                }
                str = str.Substring(0, i);
            }
            return str;
        }
        /// <summary>
        /// 获取一个文件的大小
        /// </summary>
        /// <param name="lengthOfDocument"></param>
        /// <returns></returns>
        public static string ToFileLengthDescription(long lengthOfDocument)
        {
            // Upper bounds are inclusive: 1023 gives "1023B", 1536 gives "1.5KB", and 1048576
            // gives "1024KB" rather than 1M.
            if (lengthOfDocument < (Math.Pow(1024, 1)))
            {
                return $"{lengthOfDocument}B";
            }
            else if (lengthOfDocument >= (Math.Pow(1024, 1)) && lengthOfDocument <= Math.Pow(1024, 2))
            {
                return $"{Math.Round(lengthOfDocument / 1024.0, 2)}KB";
            }
            else if (lengthOfDocument > (Math.Pow(1024, 2)) && lengthOfDocument <= Math.Pow(1024, 3))
            {

                return $"{Math.Round((lengthOfDocument / 1024.0) / 1024, 2)}M";
            }
            // Anything above 1024³ bytes is shown in GB, rounded to two decimals.
            return $"{Math.Round((lengthOfDocument / 1024.0) / 1024 / 1024, 2)}GB";
        }
    }
}
