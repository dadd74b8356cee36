/*
 * Encrypts a UTF-8 string into bytes and decrypts such bytes back. The text becomes little-endian
 * words plus a trailing length word, and the key becomes four words. EncryptBlock or DecryptBlock
 * then runs the rounds in place on the word array. DecryptToString reverses each step, using the
 * stored length to drop the padding and to reject input whose length word does not fit.
 */
using System;
using System.Text;

namespace MTXxtea
{
    /// <summary>
    /// XXTEA block cipher (corrected Block TEA) over UTF-8 text. The key is the UTF-8 bytes of the key
    /// string, cut or zero-padded to 16 bytes. The plain data is padded to whole 32-bit words and its
    /// byte length is stored in one more word at the end before encrypting; the words are little-endian.
    /// </summary>
    public static class MTXXTea
    {
        private const uint DELTA = 0x9E3779B9;

        private static readonly UTF8Encoding _utf8 = new UTF8Encoding(false);

        public static byte[] Encrypt(string data, string key)
        {
            byte[] bytes = _utf8.GetBytes(data);
            // Empty text returns the empty array without encrypting.
            if (bytes.Length == 0)
            {
                return bytes;
            }
            // Example: 5 bytes make 2 data words plus the length word, 3 words in all; any
            // non-empty text gives at least 2 words, which EncryptBlock needs.
            uint[] v = ToUInt32Array(bytes, true);
            EncryptBlock(v, ToUInt32Array(FixKey(_utf8.GetBytes(key)), false));
            return ToByteArray(v, false);
        }

        /// <summary>
        /// Returns null when the data is not a whole number of words or its stored length does not
        /// fit, i.e. it was not encrypted with this key.
        /// </summary>
        public static string DecryptToString(byte[] data, string key)
        {
            if (data == null || data.Length == 0 || data.Length % 4 != 0)
            {
                return null;
            }
            uint[] v = ToUInt32Array(data, false);
            DecryptBlock(v, ToUInt32Array(FixKey(_utf8.GetBytes(key)), false));
            byte[] bytes = ToByteArray(v, true);
            if (bytes == null)
            {
                return null;
            }
            return _utf8.GetString(bytes);
        }

        /// <summary>
        /// Mixes the neighbours y and z with the round sum and one key word, picked by the low two
        /// bits of the position and by e.
        /// </summary>
        private static uint MX(uint sum, uint y, uint z, int p, uint e, uint[] k)
        {
            return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));
        }

        private static void EncryptBlock(uint[] v, uint[] k)
        {
            int n = v.Length - 1;
            // A single word is left unchanged, since the rounds need at least two.
            if (n < 1)
            {
                return;
            }
            uint z = v[n];
            uint y;
            uint sum = 0;
            // The round count falls as the array grows: 3 words give 6 + 52 / 3 = 23 rounds.
            int q = 6 + 52 / (n + 1);
            while (q-- > 0)
            {
                // All word arithmetic wraps modulo 2^32, hence unchecked.
                sum = unchecked(sum + DELTA);
                uint e = (sum >> 2) & 3;
                int p;
                for (p = 0; p < n; p++)
                {
                    y = v[p + 1];
                    z = v[p] = unchecked(v[p] + MX(sum, y, z, p, e, k));
                }
                y = v[0];
                // The last word takes v[0] as its right neighbour, with p equal to n here.
                z = v[n] = unchecked(v[n] + MX(sum, y, z, p, e, k));
            }
        }

        private static void DecryptBlock(uint[] v, uint[] k)
        {
            int n = v.Length - 1;
            if (n < 1)
            {
                return;
            }
            uint y = v[0];
            uint z;
            int q = 6 + 52 / (n + 1);
            // Starts from the sum the encryption ended with, so the loop runs the same number of
            // rounds, walks the words from last to first, and stops when the sum is back at 0.
            uint sum = unchecked((uint)q * DELTA);
            while (sum != 0)
            {
                uint e = (sum >> 2) & 3;
                int p;
                for (p = n; p > 0; p--)
                {
                    z = v[p - 1];
                    y = v[p] = unchecked(v[p] - MX(sum, y, z, p, e, k));
                }
                z = v[n];
                // After the inner loop p is 0, which matches the key choice encryption used for
                // word 0.
                y = v[0] = unchecked(v[0] - MX(sum, y, z, p, e, k));
                sum = unchecked(sum - DELTA);
            }
        }

        private static byte[] FixKey(byte[] key)
        {
            byte[] fixedKey = new byte[16];
            Array.Copy(key, fixedKey, Math.Min(key.Length, 16));
            return fixedKey;
        }

        private static uint[] ToUInt32Array(byte[] data, bool includeLength)
        {
            int length = data.Length;
            int n = (length + 3) / 4;
            uint[] result = new uint[includeLength ? n + 1 : n];
            for (int i = 0; i < length; i++)
            {
                // Byte i goes into word i / 4 at bit 8 × (i % 4), so bytes 01 02 03 04 05 become
                // the words 0x04030201 and 0x00000005.
                result[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
            }
            if (includeLength)
            {
                result[n] = (uint)length;
            }
            return result;
        }

        private static byte[] ToByteArray(uint[] data, bool includeLength)
        {
            int length = data.Length << 2;
            if (includeLength)
            {
                uint storedLength = data[data.Length - 1];
                length -= 4;
                // The stored length must fall within the last data word, which holds 1 to 4 real
                // bytes: with 3 words, 8 data bytes remain, so only 5 to 8 is accepted.
                if (storedLength < length - 3 || storedLength > length)
                {
                    return null;
                }
                length = (int)storedLength;
            }
            byte[] result = new byte[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = (byte)(data[i >> 2] >> ((i & 3) << 3));
            }
            return result;
        }
    }
}
