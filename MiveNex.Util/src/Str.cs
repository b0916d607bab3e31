/*
 * Turns text into a lowercase string of pinyin initials, one piece per character. PinYin walks the
 * text, and ResolvePinYin handles each character. Characters that encode to a single byte under
 * GB2312 are kept as they are. Double-byte characters get a 16-bit code that ResolvePinYinByCode
 * matches against ascending letter ranges. When no range matches, the character is looked up by
 * ResolvePinYinByFile.
 */
using System;
using System.Text;
namespace MiveNex.Util
{
    /// <summary>
    /// 处理字符串操作类
    /// </summary>
    public sealed partial class Str
    {
        /// <summary>
        /// Gets a System.String.Empty
        /// </summary>
        public static string Empty
        {
            get { return string.Empty; }
        }
        /// <summary>
        /// 将中文文本返回拼音首字母
        /// </summary>
        /// <param name="chineseText">中文文本</param>
        /// <returns>拼音首字母 如：中文> zw"</returns>
        public static string PinYin(string chineseText)
        {
            // Whitespace-only input also gives an empty string, not its spaces.
            if (string.IsNullOrWhiteSpace(chineseText))
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            foreach (var c in chineseText)
            {
                // A character can add nothing, one letter or whatever ResolvePinYinByFile returns,
                // so the output length need not match the input length.
                sb.AppendFormat("{0}", ResolvePinYin(c));
            }
            // Lowercasing also applies to characters passed through unchanged, so "Ab" becomes
            // "ab".
            return sb.ToString().ToLower();
        }

        private static string ResolvePinYin(char text)
        {
            // GB2312 gives the double-byte codes that the ranges below are written for.
            var arr = GB2312.GetBytes(text.ToString());
            // This test must come before arr[1] is read, since a single-byte character has no
            // second byte.
            if (arr[0] <=127)
            {
                return text.ToString();
            }
            // The first byte is the high part: bytes 176 and 161 give 176*256+161 = 45217, which
            // is the start of the "A" range.
            var code = (UInt16)(arr[0] * 256 + arr[1]);
            var result = ResolvePinYinByCode(code);
            // Empty means the code fell in no range, so the fallback lookup in PinYin.txt is tried.
            if (!string.IsNullOrWhiteSpace(result))
            {
                return result;
            }
            return ResolvePinYinByFile(text.ToString());
        }

        private static string ResolvePinYinByCode(UInt16 unicode)
        {
            // The letters I, U and V have no range. Code 45464 is left out of "B", and 53641–53688
            // fall between "X" and "Y", so these codes reach the empty return below.
            if (unicode >= 45217 && unicode <= 45252) return "A";
            else if (unicode >= 45253 && unicode != 45464 && unicode <= 45760) return "B";
            else if (unicode >= 45761 && unicode <= 46317) return "C";
            else if (unicode >= 46318 && unicode <= 46825) return "D";
            else if (unicode >= 46826 && unicode <= 47009) return "E";
            else if (unicode >= 47010 && unicode <= 47296) return "F";
            else if (unicode >= 47297 && unicode <= 47613) return "G";
            else if (unicode >= 47614 && unicode <= 48118) return "H";
            else if (unicode >= 48119 && unicode <= 49061) return "J";
            else if (unicode >= 49062 && unicode <= 49323) return "K";
            else if (unicode >= 49324 && unicode <= 49895) return "L";
            else if (unicode >= 49896 && unicode <= 50370) return "M";
            else if (unicode >= 50371 && unicode <= 50613) return "N";
            else if (unicode >= 50614 && unicode <= 50621) return "O";
            else if (unicode >= 50622 && unicode <= 50905) return "P";
            else if (unicode >= 50906 && unicode <= 51386) return "Q";
            else if (unicode >= 51387 && unicode <= 51445) return "R";
            else if (unicode >= 51446 && unicode <= 52217) return "S";
            else if (unicode >= 52218 && unicode <= 52697) return "T";
            else if (unicode >= 52698 && unicode <= 52979) return "W";
            else if (unicode >= 52980 && unicode <= 53640) return "X";
            else if (unicode >= 53689 && unicode <= 54480) return "Y";
            else if (unicode >= 54481 && unicode <= 55289) return "Z";
            // An empty result is the signal that makes ResolvePinYin try the file lookup.
            return string.Empty;
        }
    }
}
