using System;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 关于小数点计算工具类
    /// </summary>
    public class DecimalUtils
    {
        /// <summary>
        /// 分换算为元
        /// </summary>
        /// <param name="amount">object类型小数</param>
        /// <returns>decimal     小数</returns>
        public static decimal Fen2Yuan(object amount)
        {
            return Fen2Yuan(StringExtend.GetDecimal(amount));
        }
        /// <summary>
        /// 分换算为元
        /// </summary>
        /// <param name="amount">小数</param>
        /// <returns>decimal     小数</returns>
        public static decimal Fen2Yuan(decimal amount)
        {
            // Decimal division is exact. For example, 150 gives 1.5.
            return amount / 100;
        }

        /// <summary>
        /// 元换算为分(原理是乘以100)
        /// </summary>
        /// <param name="amount">小数</param>
        /// <returns>string    小数</returns>
        public static string Yuan2Fen(decimal amount)
        {
            // Convert.ToInt64 rounds halves to even. For example, 0.125 gives 12.5 fen, then 12,
            // while 0.135 gives 13.5, then 14.
            return Convert.ToInt64(amount * 100).ToString();
        }

        /// <summary>
        /// 元换算为分(原理是乘以100)
        /// </summary>
        /// <param name="amount">小数</param>
        /// <returns>int    小数</returns>
        public static int Yuan2FenToInt(decimal amount)
        {
            // Throws OverflowException once amount × 100 leaves the int range, which is above
            // about 21,474,836.47 yuan.
            return Convert.ToInt32(amount * 100);
        }
        /// <summary>
        /// 元换算为分(原理是乘以100)
        /// </summary>
        /// <param name="amount">小数</param>
        /// <returns>long    小数</returns>
        public static long Yuan2FenLong(decimal amount)
        {
            return Convert.ToInt64(amount * 100);
        }
        /// <summary>
        /// 四舍五入保留整数
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static decimal ToRound(decimal num)
        {
            return ToRound(num, 0);
        }
        /// <summary>
        /// 整数转为decimal
        /// </summary>
        /// <param name="num">整数</param>
        /// <returns></returns>
        public static decimal ToRound(int num)
        {
            decimal num1;
            decimal.TryParse(num.ToString(), out num1);
            return ToRound(num1);
        }

        /// <summary>
        /// 将百分位转为计算小数 
        /// 如 20/100 = 0.2;
        /// </summary>
        /// <param name="num">百分位对象</param>
        /// <returns></returns>
        public static decimal Convert2CalculateRate(decimal num)
        {
            return num / 100.0m;
        }


        /// <summary>
        /// 四舍五入 保留scale位小数
        /// </summary>
        /// <param name="num">要四舍五入的数</param>
        /// <param name="scale">要保留的位数</param>
        /// <returns></returns>
        public static decimal ToRound(decimal num, int scale)
        {

            string result = "";
            if (scale == 0)
            {
                result = num.ToString("0.###");
            }
            else
            {
                // If the rounded text has fewer decimals than scale, the original is reformatted
                // with F{scale}. For example, 1.2 with scale 2 gives 1.20. Otherwise the text is
                // cut to scale digits.
                result = Math.Round(num, scale, MidpointRounding.AwayFromZero).ToString();
                int i = result.IndexOf(".");
                if (i == -1 || result.Length < i + scale + 1)
                {
                    result = string.Format("{0:F" + scale.ToString() + "}", num);
                }
                else
                {
                    int length = i;
                    if (scale != 0)
                        length = i + scale + 1;
                    result = result.Substring(0, length);
                }

            }
            decimal res = 0;
            // If parsing fails, res stays 0.
            decimal.TryParse(result, out res);
            return res;
        }
    }
}
