/*
 * Hashes a string's UTF-8 bytes with MD5 and formats the 16 bytes as 32 uppercase hex characters;
 * null hashes the same as an empty string.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace COSystemLib
{
    public static class Util
    {
        /// <summary>
        /// 32 位大写 MD5（UTF-8）
        /// </summary>
        public static string MD5_32(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)).Select(b => b.ToString("X2")));
            }
        }
    }
}
