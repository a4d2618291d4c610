/*
 * Encrypts and decrypts strings with Rijndael in ECB mode and PKCS7 padding, using the UTF-8 bytes
 * of the caller's key, and carries the ciphertext as Base64. CalvoToConfiger uses EncryptData to
 * make its URL signatures.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace HumanResourceLib.HumanInfo.BPM.CalvoTo
{
    /// <summary>
    /// 加密辅助类
    /// </summary>
    public static class CryptographyHelper
    {
        /// <summary>    
        /// 加密字符串    
        /// </summary>    
        /// <param name="str">需要加密字符串</param>    
        /// <returns>密文</returns>    
        public static string EncryptData(string str, string key)
        {
            // Null or empty input returns null rather than ciphertext. CalvoToConfiger covers this
            // case with ?? "".
            if (string.IsNullOrEmpty(str)) return null;

                byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);
                // The key must be 16, 24 or 32 bytes once UTF-8 encoded, otherwise the Key setter
                // throws.
                RijndaelManaged rDel = new RijndaelManaged
                {
                    Key = Encoding.UTF8.GetBytes(key),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };

                ICryptoTransform cTransform = rDel.CreateEncryptor();
                // PKCS7 pads to the 16-byte block, so 20 input bytes become 32 bytes, which is 44
                // Base64 characters.
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                return Convert.ToBase64String(resultArray, 0, resultArray.Length);

        }

        /// <summary>    
        /// 解密字符串    
        /// </summary>    
        /// <param name="str">需要解密的字符串</param>    
        /// <returns>明文</returns>    
        public static string DecryptData(string str, string key)
        {
            // Same null rule as EncryptData. Text that is not valid Base64 makes FromBase64String
            // throw.
            if (string.IsNullOrEmpty(str)) return null;

                byte[] toEncryptArray = Convert.FromBase64String(str);
                RijndaelManaged rDel = new RijndaelManaged
                {
                    Key = Encoding.UTF8.GetBytes(key),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };

                ICryptoTransform cTransform = rDel.CreateDecryptor();
                // A key that differs from the one used to encrypt usually makes the padding check
                // throw here.
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                return UTF8Encoding.UTF8.GetString(resultArray);

        }
    }
}
