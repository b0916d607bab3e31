/*
 * Turns text into uppercase hex by DES encryption in CBC mode under one fixed 8-byte key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MiveNex.Util
{
    /// <summary>
    /// DES加密
    /// </summary>
    public class DESEncrypt
    {
        private static readonly byte[] key = Encoding.ASCII.GetBytes("MiveNex8");

        /// <summary>
        /// 加密文本，返回大写十六进制
        /// </summary>
        public static string Encrypt(string text)
        {
            using (DES des = DES.Create())
            {
                des.Key = key;
                byte[] data = Encoding.UTF8.GetBytes(text);
                // The key doubles as the IV, so equal texts always give equal hex.
                return Convert.ToHexString(des.EncryptCbc(data, key));
            }
        }
    }
}
