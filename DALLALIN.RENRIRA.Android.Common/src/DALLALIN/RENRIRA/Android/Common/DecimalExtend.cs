/*
 * Decimal extension methods that either truncate to a fixed number of places or round half away
 * from zero to it, with string helpers that strip trailing zeros, add group separators or parse
 * strings first. The truncating and rounding paths are independent; the string helpers call
 * ToFixed.
 */
using System;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// DecimalExtend
    /// </summary>
    public static class DecimalExtend
    {
        #region  截取
        /// <summary>
        ///  保留小数不四舍五入 如果小于0.001 直接返回字符串"0"
        /// </summary>
        public static string ToKeepStr(this decimal d, bool zeroToRemove = false, int s = 2)
        {

            // Truncates first; the string then reflects the decimal's scale, for example "1.50".
            decimal val = ToKeep(d, s);


            if (zeroToRemove)
            {
                string tmp = val.ToString();
                if (tmp.Contains("."))
                {
                    // Trailing zeros are trimmed only after a dot, so "100" stays intact; "2.00"
                    // becomes "2." and then "2".
                    tmp = tmp.TrimEnd('0');
                }
                tmp = tmp.TrimEnd('.');

                return tmp;
            }


            return val.ToString();
        }

        /// <summary>
        ///  保留小数不四舍五入 如果小于0.001 直接返回0
        /// </summary>
        public static decimal ToKeep(this decimal d, int s = 2)
        {
            decimal i = ((decimal)Math.Pow(10, s));
            // Math.Floor rounds toward negative infinity. With s = 2, 1.239 becomes 1.23, and
            // -1.231 becomes -1.24.
            return Math.Floor(d * i) / i;
        }

        #endregion

        #region 保留小数
        /// <summary>
        /// 四舍五入保留几位小数  并显示导千分位符 例如：0.00
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static string ToFixedStr(this decimal d, int s = 2)
        {
            // "N" adds group separators and uses the culture's default number of decimal places.
            return d.ToFixed(s).ToString("N");
        }


        /// <summary>
        ///  四舍五入保留几位小数  并不显示导千分位符 例如： 0.00 
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static decimal ToFixed(this decimal d, int s = 2)
        {
            string dStr = d.ToString();
            if (dStr.IndexOf('.') < 0)
            {
                // With no dot, it pads with s zeros; "5" with s = 2 becomes "5.00", so the decimal
                // carries that scale.
                return TryConvertUtil.ToDecimal((dStr + ".").PadRight(s + 1 + dStr.Length, '0'));
            }
            var arr = dStr.Split('.');
            if (arr.Length > 1 && arr[1].Length == 1)
            {
                // A single decimal digit gets one zero regardless of s: "1.5" becomes "1.50".
                return TryConvertUtil.ToDecimal((dStr).PadRight(1 + dStr.Length, '0'));
            }
            return Math.Round(d, s, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 将数字变成至少两位小数的数
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static decimal Retain2Fix(this decimal d)
        {

            // The result keeps at least two and at most eight places; 3 becomes 3.00.
            return decimal.Parse(d.ToString("#.00######"));
        }

        /// <summary>
        /// 将数字变成至少四位小数的数
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static decimal Retain4Fix(this decimal d)
        {

            return decimal.Parse(d.ToString("#.0000####"));

        }
        #endregion

        public static string ToStrFixed(this string v, int s = 2)
        {
            // Null or blank input gives "0". Otherwise the value is rounded with ToFixed(2) and
            // printed with exactly two places.
            return string.IsNullOrWhiteSpace(v) ? "0" : Convert.ToDecimal(v).ToFixed(2).ToString("0.00");
        }



        public static decimal ToStrDecimal(this string v, int s = 2)
        {
            // Null or blank input gives 0; otherwise the value is rounded to two places with
            // ToFixed.
            return string.IsNullOrWhiteSpace(v) ? 0 : Convert.ToDecimal(v).ToFixed(2).ToFixed(2);
        }
    }
}
