/*
 * General extension methods. Most delegate to TryConvertUtil, DecimalUtils, ToDBC and JsonUtils,
 * while ConvertTo, ReturnOrThrow, IsIn and ToStr do their own work here.
 */
namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 通用扩展方法
    /// </summary>
    public static class ObjectExtend
    {
        /// <summary>
        /// 转字符串，null 为空字符串，时间为 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string ToStr(this object obj)
        {
            if (obj == null) return string.Empty;
            if (obj is DateTime dt) return dt.ToDateTimeString();
            return obj.ToString();
        }

        public static decimal ToDecimal(this object obj)
        {
            return TryConvertUtil.ToDecimal(obj);
        }

        /// <summary>
        /// 转换为 T，null/空串或转换失败返回默认值
        /// </summary>
        public static T ConvertTo<T>(this object obj)
        {
            // Null, empty and whitespace-only strings return default(T) before any conversion is
            // tried; e.g. ConvertTo<int>("  ") is 0.
            if (obj == null || obj is string str && string.IsNullOrWhiteSpace(str)) return default;
            try
            {
                // For a nullable T the target is the underlying type, so ConvertTo<int?>("5")
                // gives 5. Enums are parsed from text ignoring case, and everything else converts
                // with invariant culture.
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)(type.IsEnum ? Enum.Parse(type, obj.ToString(), true) : Convert.ChangeType(obj, type, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return default;
            }
        }

        public static int ToInt(this object obj)
        {
            return TryConvertUtil.ToInt(obj);
        }

        /// <summary>
        /// 转换失败返回 decimal.MinValue
        /// </summary>
        public static decimal TryToDecimal(this object obj)
        {
            // decimal.MinValue marks failure, so a failed conversion can be told apart from a real
            // zero.
            return TryConvertUtil.ToDecimal(obj, decimal.MinValue);
        }

        public static DateTime TryToDateTime(this object obj, DateTime defValue)
        {
            return TryConvertUtil.ToDateTime(obj, defValue);
        }

        /// <summary>
        /// 四舍五入（同 DecimalUtils.ToRound）
        /// </summary>
        public static decimal ToRound(this decimal num)
        {
            return DecimalUtils.ToRound(num);
        }

        public static decimal ToRound(this decimal num, int scale)
        {
            return DecimalUtils.ToRound(num, scale);
        }

        /// <summary>
        /// 折扣率保留4位小数
        /// </summary>
        public static decimal ToDiscountPrice(this decimal num)
        {
            return DecimalUtils.ToRound(num, 4);
        }

        /// <summary>
        /// 按设备类型取字号：以 size 为基准
        /// </summary>
        public static bool TryParseDoubleForIdiom(this int size, out double result)
        {
            // Returns the size unchanged and always reports success.
            result = size;
            return true;
        }

        public static bool IsIn<T>(this T value, params T[] values)
        {
            // Compares with the default equality for T; a null values array gives false.
            return values != null && values.Contains(value);
        }

        /// <summary>
        /// 全角转半角（同 ToDBC）
        /// </summary>
        public static string SBCToDBC(this string input)
        {
            return input.ToDBC();
        }

        public static string Serialize(this object obj)
        {
            return JsonUtils.Serialize(obj);
        }

        /// <summary>
        /// forceError 且为 null 时抛出提示异常
        /// </summary>
        public static T ReturnOrThrow<T>(this T obj, bool forceError, string msg)
        {
            // A null value passes through unchanged when forceError is false.
            if (obj == null && forceError) throw new MessageException(msg);
            return obj;
        }

        public static async Task<T> ReturnOrThrow<T>(this Task<T> task, bool forceError, string msg)
        {
            // The task is awaited first, so any exception it throws surfaces before the null
            // check.
            return (await task).ReturnOrThrow(forceError, msg);
        }
    }
}
