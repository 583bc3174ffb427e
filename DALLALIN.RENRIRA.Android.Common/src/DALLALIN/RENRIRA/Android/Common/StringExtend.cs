using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class StringExtend
    {


        public static string NullToEmpty(this string self)
        {
            // Null and empty both map to string.Empty, so callers can use the result without a
            // null check.
            if (self.IsNullOrEmpty())
            {
                return string.Empty;
            }
            else
            {
                return self;
            }
        }

        public static bool IsNullOrEmpty(this string self)
        {
            return string.IsNullOrEmpty(self);
        }
        public static bool IsNullOrWhiteSpace(this string self)
        {
            return string.IsNullOrWhiteSpace(self);
        }
        public static string ToWrap(this string self)
        {
            // Null yields the same "''" as an empty string.
            if (self.IsNullOrEmpty())
            {
                return "''";
            }
            return "'" + self + "'";
        }
        /// <summary>
        /// 替换第一次出现的字符
        /// </summary>
        /// <param name="value"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public static string ReplaceFirst(this string value, string oldValue, string newValue)
        {
            // IndexOf of an empty string would match at 0, so an empty or null oldValue leaves
            // value unchanged.
            if (string.IsNullOrEmpty(oldValue))
            {
                return value;
            }
            // string.IndexOf(string) compares using the current culture, not ordinally.
            int index = value.IndexOf(oldValue);
            if (index == -1)
            {
                return value;
            }
            // Removing then inserting at the same index swaps exactly one occurrence: "a-b-c" with
            // "-" to "+" gives "a+b-c".
            value = value.Remove(index, oldValue.Length);
            return value.Insert(index, newValue);
        }

        #region 字符串转 Unicode
        public static string StringToUnicode(string s)
        {
            char[] charbuffers = s.ToCharArray();
            byte[] buffer;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < charbuffers.Length; i++)
            {
                buffer = System.Text.Encoding.Unicode.GetBytes(charbuffers[i].ToString());
                sb.Append(String.Format("\\u{0:X2}{1:X2}", buffer[1], buffer[0]));
            }
            return sb.ToString();
        }

        #endregion


        #region unicode 转 字符串
        public static string UnicodeToString(string srcText)
        {
            string dst = "";
            string src = srcText;
            // Reads fixed 6-character groups; characters after the last full group are ignored,
            // and the first two characters of each group are skipped without being checked.
            int len = srcText.Length / 6;
            for (int i = 0; i <= len - 1; i++)
            {
                string str = "";
                str = src.Substring(0, 6).Substring(2);
                src = src.Substring(6);
                byte[] bytes = new byte[2];
                bytes[1] = byte.Parse(int.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                bytes[0] = byte.Parse(int.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                dst += Encoding.Unicode.GetString(bytes);
            }
            return dst;
        }

        #endregion

        public static int ToInt(this string self, int def = 0)
        {
            // The string To* conversions forward to TryConvertUtil; ToDateTime without a default
            // falls back to DateTime.MinValue and ToBool to false.
            return TryConvertUtil.ToInt(self, def);
        }
        public static long ToLong(this string self, long def = 0)
        {
            return TryConvertUtil.ToLong(self, def);
        }
        public static decimal ToDecimal(this string self, decimal def = 0)
        {
            return TryConvertUtil.ToDecimal(self, def);
        }
        public static DateTime ToDateTime(this string self, DateTime def)
        {
            return TryConvertUtil.ToDateTime(self, def);
        }
        public static DateTime ToDateTime(this string self)
        {
            return TryConvertUtil.ToDateTime(self);
        }
        public static bool ToBool(this string self)
        {
            return TryConvertUtil.ToBool(self);
        }
        /// <summary>
        /// Url解码 utf-8编码方式
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StringToUrlDecode(string s)
        {
            System.Text.Encoding myEncoding = System.Text.Encoding.UTF8;
            // Percent-escaped bytes are read as UTF-8 and '+' becomes a space.
            return HttpUtility.UrlDecode(s, myEncoding);
        }

        /// <summary>
        /// Url编码 utf-8编码方式
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StringToUrlEncode(string s)
        {
            System.Text.Encoding myEncoding = System.Text.Encoding.UTF8;
            // Spaces are written as '+' and other unsafe characters as lowercase %xx of their
            // UTF-8 bytes.
            return HttpUtility.UrlEncode(s, myEncoding);
        }

        /// <summary>
        /// 判断字符串是否为纯数字组成
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNumber(this string str)
        {
            if (str == null || str.Length == 0)    //验证这两个类型的字
                return false;

            // ASCII encoding turns each non-ASCII character into '?', so any character outside 0
            // to 9, including signs, decimal points and full-width digits, makes the result false.
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] bytestr = ascii.GetBytes(str);

            foreach (byte c in bytestr)   //遍历这个字符串
            {
                if (c < 48 || c > 57)  //判断是否为数字
                {
                    return false;
                }
            }
            return true;
        }


        public static IDictionary<string, T> CleanupDictionary<T>(IDictionary<string, T> dict)
        {
            // Copies only entries with non-null values into a new dictionary, which uses the
            // default key comparer whatever comparer dict had.
            IDictionary<string, T> newDict = new Dictionary<string, T>(dict.Count);

            IEnumerator<KeyValuePair<string, T>> enumerator = dict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current.Key;
                T value = enumerator.Current.Value;
                if (value != null)
                    newDict.Add(key, value);
            }

            return newDict;
        }

        /// <summary>
        /// 全角转半角
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToDBC(this string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // 12288 becomes 32, and codes from 65281 to 65374 move down by 65248 (65313
                // becomes 65); every other character is kept.
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// 获取文件的后缀名
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        public static string GetFileSuffix(byte[] fileData)
        {
            // Needs at least 10 bytes; signatures are tried in this order, and JPG is recognized
            // only by "JFIF" at offsets 6 to 9.
            if (fileData == null || fileData.Length < 10) return null;
            if (fileData[0] == 'G' && fileData[1] == 'I' && fileData[2] == 'F')
            {
                return "GIF";
            }
            else if (fileData[1] == 'P' && fileData[2] == 'N' && fileData[3] == 'G')
            {
                return "PNG";
            }
            else if (fileData[6] == 'J' && fileData[7] == 'F' && fileData[8] == 'I' && fileData[9] == 'F')
            {
                return "JPG";
            }
            else if (fileData[0] == 'B' && fileData[1] == 'M')
            {
                return "BMP";
            }
            return null;
        }

        /// <summary>
        /// 获取文件数据流类型
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        public static string GetMimeType(byte[] fileData)
        {
            // Unrecognized or too-short data falls through to application/octet-stream.
            string suffix = GetFileSuffix(fileData);
            switch (suffix)
            {
                case "JPG":
                    return "image/jpeg";
                case "GIF":
                    return "image/gif";
                case "PNG":
                    return "image/png";
                case "BMP":
                    return "image/bmp";
                default:
                    return "application/octet-stream";
            }
        }

        public static string GetMimeType(string fileName)
        {
            // Lower-casing makes the extension check case-insensitive; only the end of the name is
            // examined.
            fileName = fileName.ToLower();
            if (fileName.EndsWith(".bmp"))
            {
                return "image/bmp";
            }
            else if (fileName.EndsWith(".gif"))
            {
                return "image/gif";
            }
            else if (fileName.EndsWith(".jpg") || fileName.EndsWith(".jpeg"))
            {
                return "image/jpeg";
            }
            else if (fileName.EndsWith(".png"))
            {
                return "image/png";
            }
            else
            {
                return "application/octet-stream";
            }
        }

        /// <summary>
        /// 将对象类型转换为字符串，当object为null的时候返回”“
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetString(object obj)
        {
            return GetString(obj, string.Empty);
        }

        /// <summary>
        /// 将对象类型转换为字符串，当object为null的时候返回defaultString
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="defaultString"></param>
        /// <returns></returns>
        public static string GetString(object obj, string defaultString)
        {
            if (obj == null)
            {
                return defaultString;
            }
            else
            {
                return obj.ToString();
            }
        }

        /// <summary>
        /// 将对象类型转换为int，当object为null或格式不正确时返回0 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int GetInt(object obj)
        {
            return GetInt(obj, 0);
        }

        /// <summary>
        /// 将对象类型转换为int，当object为null或格式不正确时返回defaulVale
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="defaulVale"></param>
        /// <returns></returns>
        public static int GetInt(object obj, int defaulVale)
        {
            // For a null obj the default's own text is parsed; non-integer text such as "12.5"
            // falls back to defaulVale.
            int iReturn = defaulVale;
            // TryParse sets the out value to 0 on failure, so defaulVale is restored when the
            // text is not a valid integer.
            if (!int.TryParse(obj != null ? obj.ToString() : defaulVale.ToString(), out iReturn))
                iReturn = defaulVale;
            return iReturn;
        }

        /// <summary>
        /// 将对象类型转换为double，当object为null或不是正确的格式时，返回0
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static double GetDouble(object obj)
        {
            return GetDouble(obj, 0);
        }

        /// <summary>
        /// 将对象类型转换为double，当object为null或不是正确的格式时，返回defaulVale
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="defaulVale"></param>
        /// <returns></returns>
        public static double GetDouble(object obj, double defaulVale)
        {
            double dbReturn = defaulVale;
            // Same pattern as GetInt; parsing follows the current culture, so the decimal
            // separator depends on it.
            if (!double.TryParse(obj != null ? obj.ToString() : defaulVale.ToString(), out dbReturn))
                dbReturn = defaulVale;
            return dbReturn;
        }

        public static T GetDictionaryValue<T>(Dictionary<string, object> dic, string key, object defaultValue = null)
        {
            T t = default(T);
            object value;
            // defaultValue replaces only a missing key, not a key stored with null; a null value
            // for a value-type T fails in ChangeType and ends in the catch below.
            if (!dic.TryGetValue(key, out value) && defaultValue != null)
            {
                value = defaultValue;
            }

            // A value already of type T is returned without conversion; for a reference-type T a
            // null value passes through ChangeType as null.
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                // ChangeType can also throw OverflowException, which is not caught here.
                t = (T)System.Convert.ChangeType(value, typeof(T));

            }
            catch (System.Exception e) when (e is System.InvalidCastException or System.FormatException) //invalid cast or format, return default value
            {
                // The fallback casts defaultValue straight to T, so it must already be a T, for
                // example a boxed int 5 for int and not the string "5".
                t = defaultValue == null ? default(T) : (T)defaultValue;
            }
            return t;
        }

        /// <summary>
        /// 将对象类型转换为decimal，当object为null或不是正确的格式时，返回0
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static decimal GetDecimal(this object obj)
        {
            return GetDecimal(obj, decimal.Zero);
        }

        /// <summary>
        /// 将对象类型转换为decimal，当object为null或不是正确的格式时，返回defaulVale
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="defaulVale"></param>
        /// <returns></returns>
        public static decimal GetDecimal(object obj, decimal defaulVale)
        {
            decimal dbReturn = defaulVale;
            if (!decimal.TryParse(obj != null ? obj.ToString() : defaulVale.ToString(), out dbReturn))
                dbReturn = defaulVale;
            return dbReturn;
        }
       

        public static decimal FormatDegree(this object str, int degree)
        {
            decimal retNum = new decimal();          
            // Scales a stored integer by precision: "1234" gives 1234, 123.4, 12.34 or 1.234 for
            // degree 0, 1, 2 (or any other value) and 3. Degree 0 parses as int, so text with a
            // fraction such as "12.5" yields 0.
            switch (degree)
            {
                case 0://数字不保留小数位
                    retNum = GetInt(str);
                    break;
                case 1://重量保留一位小数
                    retNum = GetDecimal(str) / 10;
                    break;
                case 3:
                    retNum = GetDecimal(str)/1000;
                    break;
                default:
                    retNum = GetDecimal(str) / 100;
                    break;
            }
            return retNum;
        }
     

        private static readonly Regex unicode = new Regex(@"\\u([0-9a-fA-F]{4})", RegexOptions.Compiled);
       
        public static string DecodeUnicode(string s)
        {
            return unicode.Replace(s,
                m =>
                {
                    short c;
                    if (short.TryParse(m.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out c))
                    {
                        return "" + (char)c;
                    }
                    return m.Value;
                });
        }
        
        /// <summary>
        /// 根据设置的精度格式化数量
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string FormatDataSwitch(decimal num, int digit)
        {
            string numStr = string.Empty;
            // Digit 2 and any unrecognized value both use two fixed decimals.
            switch (digit)
            {
                case 0:
                    numStr = FormatDataNoDigit(num);
                    break;
                case 1:
                    numStr = FormatDataOneDigit(num);
                    break;
                case 2:                
                default:
                    numStr = FormatDataTwoDigit(num);
                    break;
            }
            return numStr;
        }

        public static string FormatDataNoDigit(decimal num)
        {
            // "0.##" shows at most two decimals and drops trailing zeros: 2.50 gives "2.5", 3
            // gives "3", 1.234 gives "1.23".
            return FormatData(num, "0.##");
        }

        public static string FormatDataOneDigit(decimal num)
        {
            // "0.0#" always shows one decimal and at most two: 2 gives "2.0", 1.234 gives "1.23".
            return FormatData(num, "0.0#");
        }

        public static string FormatDataTwoDigit(decimal num)
        {
            // "f2" fixes two decimals: 1.5 gives "1.50".
            return FormatData(num, "f2");
        }

        public static string FormatData(decimal num, string format)
        {
            // Formats with the current culture, so the decimal separator may not be '.'.
            return num.ToString(format);
        }

        public static string FormatDataNoDigit(object num)
        {
            // Object overloads parse through GetDecimal first, so null or unparseable input
            // formats as 0.
            return FormatDataNoDigit(GetDecimal(num));
        }

        public static string FormatDataTwoDigit(object num)
        {
            return FormatDataTwoDigit(GetDecimal(num));
        }

        /// <summary>
        /// 判断是否是手机号码
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool IsMobilePhone(this string input)
        {
            // Requires eleven digits: a 1, then one of 3 to 9, then nine more. A null input throws
            // from IsMatch.
            Regex regex = new Regex(@"^1[3456789]\d{9}$");
            return regex.IsMatch(input);
        }

        /// <summary>
        /// 字节转换为16禁止数
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteToHexStr(byte[] bytes)
        {
            StringBuilder returnStr = new StringBuilder();
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Two uppercase hex digits per byte with no separator: {0x0A, 0xFF} gives
                    // "0AFF"; null gives an empty string.
                    returnStr.Append(bytes[i].ToString("X2"));
                }
            }
            return returnStr.ToString();
        }

        /// <summary>
        /// 字符串转16进制字节数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] HexStrTobyte(string hexString)
        {
            // Spaces are removed first; an odd length gets a trailing space, so the last lone
            // digit is trimmed and read by itself: "ABC" gives {0xAB, 0x0C}. Non-hex characters
            // throw FormatException.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            return returnBytes;
        }
        /// <summary>
        /// byte[]数组特殊格式显示
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        public static string ByteArrayToHexArray(byte[] bs)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            string separator = "";
            // Produces "{0x0A, 0xFF}" for two bytes and "{}" for an empty array.
            foreach (byte b in bs)
            {
                sb.Append(separator);
                sb.Append(String.Format("0x{0:X2}", b));
                separator = ", ";
            }
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// 16进制数组转换为16进制的字符串表示形式
        /// </summary>
        /// <param name="bs">待转换的16进制数组</param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] bs)
        {
            var sb = new StringBuilder();
            sb.Append("0x");
            // The separator stays empty, so all bytes follow one 0x prefix: {0x0A, 0xFF} gives
            // "0x0AFF" and an empty array gives "0x".
            string separator = "";
            foreach (byte b in bs)
            {
                sb.Append(separator);
                sb.Append(string.Format("{0:X2}", b));
                separator = "";
            }
            return sb.ToString();
        }

        //获取program files目录路径(考虑到操作系统是否是64位操作系统，以及程序代码是32位还是64位运行)
        public static string GetProgramFilesPath()
        {
            // An 8-byte IntPtr means a 64-bit process, and PROCESSOR_ARCHITEW6432 is set for a
            // 32-bit process on 64-bit Windows; either way the x86 folder variable is read. Where
            // a variable is not set, null is returned.
            if ((8 == IntPtr.Size) || (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }
        #region 将数字转换为大写金额小写转大写
        /// <summary>
        /// 将数字转换为大写金额小写转大写
        /// </summary>
        /// <param name="lowerMoney">小写金额</param>
        /// <returns>大写金额字符串</returns>
        public static string MoneyToUpper(decimal lowerMoney)
        {
            //数字转换为大写金额小写转大写
            lowerMoney = Convert.ToDecimal(FormatDataNoDigit(lowerMoney));
            // The amount has already been rounded to two decimals and parsed back in the current
            // culture. The custom format interleaves digit placeholders with letter markers, and
            // the regex then rewrites that marked text, keeping only the captured groups b and z
            // of each match.
            string strLower = lowerMoney.ToString("#L#E#D#C#K#E#D#C#J#E#D#C#I#E#D#C#H#E#D#C#G#E#D#C#F#E#D#C#.0B0A");
            string strUpart = Regex.Replace(strLower, @"((?<=-|^)[^1-9]*)|((?'z'0)[0A-E]*((?=[1-9])|(?'-z'(?=[F-L\.]|$))))|((?'b'[F-L])(?'z'0)[0A-L]*((?=[1-9])|(?'-z'(?=[\.]|$))))", "${b}${z}");
            // Each remaining character indexes the lookup string at its code minus '-', so the
            // string's order must stay aligned with those character codes.
            string strUpper = Regex.Replace(strUpart, ".", m => "负元空零壹贰叁肆伍陆柒捌玖空空空空空空空分角拾佰仟万亿兆京垓秭穰"[m.Value[0] - '-'].ToString());
            return strUpper;
        }
        #endregion

        /// <summary>
        /// 计算字符串的Length，汉字长度为2
        /// </summary> 
        public static int GetStringLen(this string content)
        {
            if (content == null)
                return 0;
            // Registering the code-pages provider lets GetEncoding find GB2312 on .NET Core and
            // later; every call repeats the registration.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // The byte count is the width: 1 for ASCII, 2 for a Chinese character, and 1 for a
            // character GB2312 cannot encode, which is replaced by '?'. "中A" gives 3.
            return System.Text.Encoding.GetEncoding("GB2312").GetBytes(content).Length;
        }
    }
}
