/*
 * Converts between raw values and decimals or display strings. It scales raw integers by a
 * configured number of decimal places, checks whether a string holds only digits and formats
 * decimals to 0, 1 or 2 places. It also reads objects as decimals or strings, falling back to a
 * default.
 */
using DALLALIN.RENRIRA.Android.Common;
using System.Dynamic;
using System.Text;
using System.Text.RegularExpressions;

namespace DALLALIN.RENRIRA.Android.Business.Utils
{
    public class StringUtils
    {
        /// <summary>
        /// 根据保留小数位数规则格式化重量
        /// </summary>
        /// <param name="str"></param>
        /// <param name="degree">0,1,2,3,几位小数</param>
        /// <returns></returns>
        public static decimal FormatDegree(object str, int degree)
        {
            decimal weight = default;
            // Degree 0 keeps the integer, 1 divides by 10 and 3 by 1000; any other value,
            // including 2, divides by 100, so "12345" with degree 2 gives 123.45.
            switch (degree)
            {
                case 0:
                    weight = str.ToInt();
                    break;
                case 1:
                    weight = str.ToDecimal() / 10;
                    break;
                case 3:
                    weight = str.ToDecimal() / 1000;
                    break;
                default:
                    weight = str.ToDecimal() / 100;
                    break;
            }
            return weight;
        }

        public static bool IsNumber(string str)
        {
            if (str == null || str.Length == 0)    //验证这个参数是不是为空
                return false;                           //是，就返回False
            // Non-ASCII characters encode as '?' (63), which falls outside 48–57, so any such
            // character makes the check return false.
            ASCIIEncoding ascii = new ASCIIEncoding();//new ASCIIEncoding 的实例
            byte[] bytestr = ascii.GetBytes(str);         //把string类型的参数保存到数组里

            foreach (byte c in bytestr)                   //遍历这个数组里的内容
            {
                // Only bytes '0' (48) through '9' (57) pass; signs, spaces and decimal points
                // fail.
                if (c < 48 || c > 57)                          //判断是否为数字
                {
                    return false;                              //不是，就返回False
                }
            }
            return true;                                        //是，就返回True
        }
        /// <summary>
        /// 用正则表达式判断str是不是数字
        /// </summary>
        /// <param name="message"></param>
        /// <returns>是数字返回True，不是数字返回False</returns>
        public static bool isNumberic(string message, out int result)
        {
            // The regex rejects signs and decimal points; TryParse then rejects values beyond int
            // range, so "9999999999" returns false with result -1. A null message makes IsMatch
            // throw.
            Regex rex = new Regex(@"^\d+$");
            result = -1;
            if (rex.IsMatch(message) && int.TryParse(message, out result))
            {
                return true;
            }
            result = -1;
            return false;
        }
        /// <summary>
        /// 格式化数字为小数，传入需格式化的数字和小数位数字典
        /// </summary>
        /// <param name="num">数字</param>
        /// <param name="digit">小数位数</param>
        /// <returns></returns>
        public static string FormatDataSwitch(decimal num, int digit)
        {
            string result = string.Empty;
            // Digit 0 uses "0.##", which still keeps up to two decimals: 12.5 gives "12.5" and 12
            // gives "12". Digit 1 uses "0.0#", so 12 gives "12.0". Any other value gives two fixed
            // places, so 12 gives "12.00".
            switch (digit)
            {
                case 0:
                    result = FormatDataNoDigit(num);
                    break;
                case 1:
                    result = FormatDataOneDigit(num);
                    break;
                default:
                    result = FormatDataTwoDigit(num);
                    break;
            }
            return result;
        }
        /// <summary>
        /// 格式化数字为小数位数各两位
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string FormatDataTwoDigit(decimal num)
        {
            return FormatData(num, "f2");
        }
        /// <summary>
        /// 格式化数字小数位数不足为零
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string FormatDataNoDigit(decimal num)
        {
            return FormatData(num, "0.##");
        }
        /// <summary>
        /// 格式化数字小数位数为一位
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string FormatDataOneDigit(decimal num)
        {
            return FormatData(num, "0.0#");
        }
        /// <summary>
        /// 格式化小数为指定格式
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string FormatData(decimal num, string format)
        {
            // Formats with the current culture, so the decimal separator follows the device
            // locale.
            return num.ToString(format);
        }

        public static decimal GetDecimal(object obj)
        {
            return GetDecimal(obj, 0);
        }

        public static decimal GetDecimal(object obj, decimal defaulVale)
        {
            decimal value = defaulVale;
            // A null object parses the default's own text, and unparseable text also falls back,
            // so GetDecimal("abc") returns 0.
            if (!decimal.TryParse(obj == null ? defaulVale.ToString() : obj.ToString(), out value))
            {
                value = defaulVale;
            }
            return value;
        }

        public static string GetString(object obj)
        {
            return GetString(obj, string.Empty);
        }
        public static string GetString(object obj, string defaultString)
        {
            if (obj == null)
            {
                return defaultString;
            }
            return obj.ToString();
        }
    }
}
