/*
 * Maps single Chinese characters to their uppercase pinyin initials from PinYin.txt in the
 * application folder, read once into a dictionary on the first lookup; it also sets up the GB2312
 * encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MiveNex.Util
{
    public sealed partial class Str
    {
        /// <summary>
        /// GB2312（代码页936），ResolvePinYinByCode的区间按它的双字节编码
        /// </summary>
        private static readonly Encoding GB2312 = GetGB2312();

        /// <summary>
        /// 拼音首字母数据文件PinYin.txt：每行一个大写首字母，后接该首字母的所有汉字；只读一次
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> pinYinFile = new Lazy<Dictionary<string, string>>(LoadPinYinFile);

        private static Encoding GetGB2312()
        {
            // On .NET Core, code page 936 is only available after this provider is registered;
            // otherwise GetEncoding throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(936);
        }

        /// <summary>
        /// 从数据文件查找汉字的大写首字母，文件中没有时返回原文本
        /// </summary>
        private static string ResolvePinYinByFile(string text)
        {
            string initial;
            // Keys are single characters, so longer text is returned unchanged.
            return pinYinFile.Value.TryGetValue(text, out initial) ? initial : text;
        }

        private static Dictionary<string, string> LoadPinYinFile()
        {
            var map = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "PinYin.txt"), Encoding.UTF8))
            {
                for (int i = 1; i < line.Length; i++)
                {
                    // Index 0 holds the initial; a character listed on two lines keeps the later
                    // line's initial.
                    map[line[i].ToString()] = line.Substring(0, 1);
                }
            }
            return map;
        }
    }
}
