/*
 * Width-aware string helpers that measure text by its GB2312 byte count from
 * StringExtend.GetStringLen, so a Chinese character counts 2 and an ASCII letter or digit counts
 * 1. The padding methods turn the width gap into a character count for PadLeft and PadRight, while
 * the cut methods walk characters one at a time, summing widths until a limit is passed.
 * ChineseToCoding turns each character's GB2312 bytes into decimal digit groups.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class StringExpand
    {
        /// <summary>
        /// 按字符串长度计算
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int BLength(this string str)
        {
            return StringExtend.GetStringLen(str);
        }
        //填充字符串使其达到指定长度,不足时字符在左侧,超过时将填充字符串的原始值
        public static string PadBLeft(this string str, int length, char c = ' ')
        {
            int len = StringExtend.GetStringLen(str);
            if (length > len)
            {
                // PadLeft counts characters, so the width gap is added to the char count: "中A" has
                // 2 chars and width 3, and length 6 gives PadLeft(5), adding 3 pad chars for width
                // 6. Each pad char is counted as width 1.
                return str.PadLeft(str.Length + (length - len), c);
            }
            return str;
        }
        //填充字符串使其达到指定长度,不足时字符在右侧,超过时将填充字符串的原始值
        public static string PadBRight(this string str, int length, char c = ' ')
        {
            int len = StringExtend.GetStringLen(str);
            if (length > len)
            {
                // Same width-to-count conversion as PadBLeft, padding on the right.
                return str.PadRight(str.Length + (length - len), c);
            }
            return str;
        }
        //填充字符串使其达到指定长度,不足时字符在两侧,超过时将填充字符串的原始值
        public static string PadBSide(this string str, int length, char c = ' ')
        {
            int len = StringExtend.GetStringLen(str);
            int need = length - len;
            if (need > 0)
            {
                // An odd gap puts the extra pad char on the right: a gap of 5 adds 2 on the left
                // and 3 on the right.
                str = str.PadLeft(str.Length + need / 2, c);
                str = str.PadRight(str.Length + need / 2 + need % 2, c);
            }
            return str;
        }
        //截取最大长度字符串从右侧开始(以字符串长度来计算，英文跟数字长度为1，汉字长度为2)
        public static string CutBRightString(this string str, int length)
        {
            string strResult = string.Empty;
            // A null str has width 0, so it comes back as null.
            if (StringExtend.GetStringLen(str) <= length)
            {
                strResult = str;
            }
            else
            {
                int curCount = 0;
                char[] straCut = str.ToCharArray();
                // Keeps leading characters while the running width stays within length. Example:
                // "中文AB" with length 3: 中 brings it to 2, 文 would make 4, so the result is "中"; a
                // two-unit character that straddles the limit is left out.
                for (int i = 0; i < straCut.Length; i++)
                {
                    curCount += StringExtend.GetStringLen(straCut[i].ToString());
                    if (curCount > length)
                    {
                        break;
                    }
                    strResult += straCut[i].ToString();
                }
            }
            return strResult;
        }
        /// <summary>
        /// 截取指定宽度字符串为数组 右到左
        /// </summary>
        /// <param name="str"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static List<string> CutBRightStringArray(this string str, int length)
        {
            var list = new List<string>();
            if (StringExtend.GetStringLen(str) <= length)
            {
                list.Add(str);
            }
            else
            {
                string strLine = string.Empty;
                int curCount = 0;
                int curLen = 1;
                char[] straCut = str.ToCharArray();
                // Splits from the start into pieces each within length: "中文AB" with length 3 gives
                // ["中", "文A", "B"]. A character wider than length gets a piece of its own, and if
                // it is the first character an empty string is added before it.
                for (int i = 0; i < straCut.Length; i++)
                {
                    curLen = StringExtend.GetStringLen(straCut[i].ToString());
                    curCount += curLen;
                    if (curCount > length)
                    {
                        list.Add(strLine);
                        strLine = straCut[i].ToString();
                        // The count restarts at the width of the character that opens the new
                        // piece.
                        curCount = curLen;
                    }
                    else
                    {
                        strLine += straCut[i].ToString();
                    }
                }
                if (!string.IsNullOrEmpty(strLine))
                {
                    list.Add(strLine);
                }
            }
            return list;
        }
        //截取最大长度字符串从左侧开始(以字符串长度来计算，英文跟数字长度为1，汉字长度为2)
        public static string CutBLeftString(this string str, int length)
        {
            string strResult = string.Empty;
            if (StringExtend.GetStringLen(str) <= length)
            {
                strResult = str;
            }
            else
            {
                int curCount = 0;
                char[] straCut = str.ToCharArray();
                // Walks backward from the end, so trailing characters are kept: "中文AB" with length
                // 3 gives "AB".
                for (int i = straCut.Length - 1; i >= 0; i--)
                {
                    curCount += StringExtend.GetStringLen(straCut[i].ToString());
                    if (curCount > length)
                    {
                        break;
                    }
                    strResult = straCut[i].ToString() + strResult;
                }
            }
            return strResult;
        }
        public static List<string> CutBLeftStringArray(this string str, int length)
        {
            var list = new List<string>();
            if (StringExtend.GetStringLen(str) <= length)
            {
                list.Add(str);
            }
            else
            {
                string strLine = string.Empty;
                int curCount = 0;
                int curLen = 1;
                char[] straCut = str.ToCharArray();
                // Works from the end, so pieces are listed last part first: "中文AB" with length 3
                // gives ["AB", "文", "中"].
                for (int i = straCut.Length - 1; i >= 0; i--)
                {
                    curLen = StringExtend.GetStringLen(straCut[i].ToString());
                    curCount += curLen;
                    if (curCount > length)
                    {
                        list.Add(strLine);
                        strLine = straCut[i].ToString();
                        curCount = curLen;
                    }
                    else
                    {
                        strLine = straCut[i].ToString() + strLine;
                    }
                }
                if (!string.IsNullOrEmpty(strLine))
                {
                    list.Add(strLine);
                }
            }
            return list;
        }

        //截取字符串，不足时尾部补充省略号...
        public static string FillRightOmit(this string str, int length)
        {
            string strResult = string.Empty;
            if (StringExtend.GetStringLen(str) <= length)
            {
                strResult = str;
            }
            else
            {
                int curCount = 0;
                int curLen = 1;
                char[] straCut = str.ToCharArray();
                // Leaves 3 units of width for the "..." suffix: "ABCDEFG" with length 5 keeps "AB"
                // and returns "AB...". With length below 3 the result is just "...", which is
                // wider than length.
                for (int i = 0; i < straCut.Length; i++)
                {
                    curLen = StringExtend.GetStringLen(straCut[i].ToString());
                    curCount += curLen;
                    if (curCount > length - 3)
                    {
                        strResult += "...";
                        break;
                    }
                    strResult += straCut[i].ToString();
                }
            }
            return strResult;
        }
        public static string ChineseToCoding(string character)
        {
            StringBuilder cod = new StringBuilder();
            // Swapping spaces for ChineseSpace sends them through the two-byte branch instead of
            // the single-byte one.
            character = character.Replace(" ", ChineseSpace);
            try
            {
                for (int i = 0; i < character.Length; i++)
                {
                    byte[] bytes = System.Text.Encoding.GetEncoding("GB2312").GetBytes(character.Substring(i, 1));
                    if (bytes.Length == 2)
                    {
                        short _b1 = bytes[0];
                        short _b2 = bytes[1];
                        // Each of the two bytes minus 160 is written as two decimal digits, giving
                        // four digits per character.
                        cod.Append((_b1 - 160).ToString().PadLeft(2, '0') + (_b2 - 160).ToString().PadLeft(2, '0'));
                    }
                    else
                    {
                        // Single-byte characters become "03" plus their byte minus 32 as two
                        // digits: 'A' (65) gives "0333" and '5' (53) gives "0321".
                        int b = bytes[0] - 32;
                        if (b < 10)
                        {
                            cod.Append("030").Append(b.ToStr());
                        }
                        else
                        {
                            cod.Append("03").Append(b.ToStr());
                        }
                    }
                }
                return cod.ToStr();
            }
            catch
            {
                // Any exception in the loop, including one from the encoding lookup, yields an
                // empty string.
                return string.Empty;
            }
        }

        /// <summary>
        /// Declared after ChineseToCoding, but static field initializers run before the class's
        /// static members are first used, so it is set when that method runs.
        /// </summary>
        private static string ChineseSpace = "　";
    }
}
