using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace PelviNix.Layers.SiteCode
{
    /// <summary>
    /// DES(Data Encryption Standards Symmetric Cryptography) 대칭형 암호화 방법으로 암호화 및 복호화하기 위한 클래스 입니다.
    /// </summary>
    /// <remarks> 문자열 키 값을 8Byte(8문자)이상으로만 기입하면 암호화 및 복호화가 됩니다. 
    /// <para> 입력 값은 문자열이며 출력 값은 문자열 입니다. </para>
    /// <para> 기능에는 암호화 / 복호화 두 개의 메서드가 있으며 static으로 선언 되어 있습니다. </para>
    /// </remarks>
    public class Cryptography
    {

        // 암호화/복호화 에 사용되는 Byte Code Key값 
        private static byte[] key = new byte[] { };
        /// <summary>
        /// Encrypt and Decrypt must use the same 8-byte IV and key, or Decrypt fails.
        /// </summary>
        private static readonly byte[] IV = new byte[] { 38, 55, 206, 48, 28, 64, 20, 16 };
        // 암호화에 사용하는 문자열 키값 
        private static readonly string stringKey = "CHANGE_ME_KEY";

        /// <summary>
        /// <para> MethodName : Encrypt </para>
        /// <para> Descriptions : 문자열을 암호화 하는 메서드 입니다. </para>
        /// <para> Parameter : texts : 암호화 하고자 하는 문자열값 </para>
        /// <para> Return : System.String - 입력된 문자열값을 암호화 한 값이 반환됩니다. </para>
        /// </summary>
        public static string Encrypt(string text)
        {
            // Any failure, such as a stringKey shorter than 8 characters or a null text, makes
            // Encrypt return an empty string.
            try
            {
                // DES Key값을 byte 배열로 변환 
                key = Encoding.UTF8.GetBytes(stringKey.Substring(0, 8));
                // DES Provider를 생성 DES 암호화 방법을 Instance로 선언 
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // 입력된 값을 byte 배열로 변환 
                byte[] inputByteArray = Encoding.UTF8.GetBytes(text);
                // 메모리상에 값을 저장하기위한 메모리 Stream 생성
                MemoryStream memStream = new MemoryStream();
                // 암호화 Stream을 생성 암호화된 값을 메모리 Stream상에 저장한다.  
                CryptoStream cStream = new CryptoStream(memStream, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
                // 암호화 값을 Byte 배열로 저장 
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // Writes the final padded block, without which the last block would be missing.
                // Example: 5 UTF-8 bytes pad to one 8-byte block, giving 12 Base64 characters; 8
                // bytes pad to 16, giving 24.
                cStream.FlushFinalBlock();
                // 암호화된 값을 반환 
                return Convert.ToBase64String(memStream.ToArray());
            }
            catch (Exception)
            {
                // Ignore
            }
            // Reached only when encryption threw.
            return string.Empty;
        }

        /// <summary>
        /// <para> MethodName : Decrypt </para>
        /// <para> Parameter : texts : 복호화 하고자 하는 문자열값 </para>
        /// <para> Return : System.String - 입력된 문자열값을 복호화 한 값이 반환됩니다. </para>
        /// </summary>
        public static string Decrypt(string text)
        {
            // The input must be Base64 produced by Encrypt with the same key and IV.
            try
            {
                // DES Key값을 byte 배열로 변환 
                key = Encoding.UTF8.GetBytes(stringKey.Substring(0, 8));
                // DES Provider를 생성 DES 암호화 방법을 Instance로 선언 
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // 입력된 값을 byte 배열로 변환 
                byte[] inputByteArray = Convert.FromBase64String(text);
                // 메모리상에 값을 저장하기위한 메모리 Stream 생성
                MemoryStream memStream = new MemoryStream();
                // 암호화 Stream을 생성 암호화된 값을 메모리 Stream상에 저장한다.  
                CryptoStream cStream = new CryptoStream(memStream, des.CreateDecryptor(key, IV), CryptoStreamMode.Write);
                // 암호화 값을 Byte 배열로 저장 
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // A wrong key or altered input usually fails here, on the padding check.
                cStream.FlushFinalBlock();
                // 복호화된 값을 반환       
                return Encoding.UTF8.GetString(memStream.ToArray());
            }
            catch (Exception)
            {
                // Every failure, including invalid Base64 or null input, is replaced by this
                // generic exception, and the original is not kept.
                throw new Exception("string is not valid");
            }
        }
    }
}
