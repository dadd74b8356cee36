using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// MD5 helpers. Both return 32 hex digits, but Md5Sum is lowercase and Md5File uppercase, so
    /// compare their results with that in mind.
    /// </summary>
    public class MTSecurity
    {
        private static UTF8Encoding _ue = null;                // to convert the input method's string to bytestream
        private static MD5CryptoServiceProvider _md5 = null;   // md5 encoder
 
        public static string Md5Sum(string strToEncrypt)
        {
            if (_ue == null)
            {
                _ue = new UTF8Encoding();   // to convert the input method's string to bytestream
            }

            byte[] bytes = _ue.GetBytes(strToEncrypt);

            if (_md5 == null)
            {
                _md5 = new MD5CryptoServiceProvider(); // md5 encoder
            }

            byte[] hashBytes = _md5.ComputeHash(bytes);    // calculate data's MD5 code
            string hashString = string.Empty;

            for (int i = 0; i < hashBytes.Length; i++)     // converts the md5 code to the base of 16 string
            {
                // Each byte is padded to two digits, e.g. 0x0A gives "0a", not "a". For a 16-byte
                // hash the final PadLeft changes nothing.
                hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
            }

            return hashString.PadLeft(32, '0');
        }

        public static string Md5File(string path)
        {
            if (_md5 == null)
            {
                _md5 = new MD5CryptoServiceProvider(); // md5 encoder
            }

            // Buffer is 131072 bytes.
            using (var bufferedStream = new BufferedStream(File.OpenRead(path), (1 << 20) / 8))
            {
                return BitConverter.ToString(_md5.ComputeHash(bufferedStream)).Replace("-", string.Empty);
            }
        }
    }
}
