// RC4 stream cipher used for the saves and the encrypted bundles; text forms are Base64 of the UTF-8 bytes.
using System;
using System.Text;

namespace TangentFramework
{
    public static class RC4Crypt
    {
        /// <summary>
        /// XORs data with an RC4 keystream, so the same call both encrypts and decrypts. The key
        /// must not be empty, because its length is used as a divisor.
        /// </summary>
        public static byte[] EnDeCrypt(string key, byte[] data)
        {
            byte[] k = Encoding.UTF8.GetBytes(key);
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++)
                s[i] = (byte)i;
            // Shuffles the 256-byte state with the key bytes, repeating the key as needed.
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + k[i % k.Length]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            byte[] result = new byte[data.Length];
            // Produces one keystream byte per input byte, so the output has the input's length.
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return result;
        }

        public static string EncryptRC4(string key, string text)
        {
            return Convert.ToBase64String(EnDeCrypt(key, Encoding.UTF8.GetBytes(text)));
        }

        public static string DecryptRC4(string key, string text)
        {
            // Undoes EncryptRC4 in reverse order: Base64 decoding, then RC4, then UTF-8 decoding.
            return Encoding.UTF8.GetString(EnDeCrypt(key, Convert.FromBase64String(text)));
        }
    }
}
