/*
 * Conversion and comparison helpers used as extension methods; the parsing helpers fall back to a
 * default value instead of throwing.
 */
using System;
using System.Linq;

namespace MiveNex.Util
{
    /// <summary>
    /// 扩展方法
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// 转换为整数，不是数字时返回0
        /// </summary>
        public static int ToInt(this object value)
        {
            int result;
            // Null becomes an empty string, so it also yields 0, as do decimals like "3.5" and
            // numbers outside the int range.
            int.TryParse(Convert.ToString(value), out result);
            return result;
        }

        /// <summary>
        /// 转换为Guid，不是Guid时返回Guid.Empty
        /// </summary>
        public static Guid ToGuid(this string value)
        {
            Guid result;
            Guid.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// 是否为null或空字符串
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 是否等于其中一个值
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            // Compares with T's default equality; an empty values list gives false.
            return values.Contains(value);
        }

        /// <summary>
        /// 按分隔符拆分，去掉空项
        /// </summary>
        public static string[] ToArrayStringRemoveEmpty(this string value, char separator)
        {
            // Null gives an empty array; ",a,,b" split on ',' gives ["a", "b"], with surrounding
            // spaces kept.
            return (value ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
