/*
 * Wraps RijndaelManaged for two kinds of symmetric encryption. The string helpers use the key's
 * UTF-8 bytes directly as the cipher key, in ECB mode with PKCS7 padding, and exchange Base64
 * text. The byte-array helpers derive a 32-byte key and a 16-byte IV from the key string with
 * PasswordDeriveBytes. Each Decrypt only reverses the Encrypt of its own pair, since the two
 * derive keys differently.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Rijndael
{
    public const string KEY = "YOUR_KEY_HERE";
    public static string Encrypt(string toEncrypt, string key)
    {
        // The UTF-8 key must come to 16, 24 or 32 bytes, or setting rDel.Key throws.
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

        var rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string Decrypt(string toDecrypt, string key)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
        // The input must be Base64 text produced by Encrypt with the same key.
        byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

        var rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return UTF8Encoding.UTF8.GetString(resultArray);
    }

    public static byte[] Encrypt(byte[] input, string key)
    {
        RijndaelManaged AES = new RijndaelManaged();
        // The salt is the ASCII digits of the key's length; a 20-character key gives the bytes of
        // "20".
        byte[] saltBytes = Encoding.ASCII.GetBytes(key.Length.ToString());
        PasswordDeriveBytes pdb = new PasswordDeriveBytes(key, saltBytes);
        // The key is taken before the IV from one derivation stream, and Decrypt reads them in the
        // same order to get the same pair.
        ICryptoTransform ct = AES.CreateEncryptor(pdb.GetBytes(32), pdb.GetBytes(16));
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);

        //write input
        cs.Write(input, 0, input.Length);
        cs.FlushFinalBlock();

        byte[] outs = ms.ToArray();

        ms.Close();
        cs.Close();

        return outs;
    }

    public static byte[] Decrypt(byte[] input, string key)
    {
        RijndaelManaged AES = new RijndaelManaged();
        byte[] saltBytes = Encoding.ASCII.GetBytes(key.Length.ToString());
        PasswordDeriveBytes pdb = new PasswordDeriveBytes(key, saltBytes);
        ICryptoTransform ct = AES.CreateDecryptor(pdb.GetBytes(32), pdb.GetBytes(16));
        MemoryStream ms = new MemoryStream(input);
        CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Read);

        // read in
        byte[] rawData = new byte[input.Length];
        // Plaintext is never longer than the padded ciphertext, so input.Length bytes are enough;
        // the output is then trimmed to the count read.
        int count = cs.Read(rawData, 0, rawData.Length);
        byte[] output = new byte[count];

        for (int i = 0; i < count; i++)
        {
            output[i] = rawData[i];
        }

        ms.Close();
        cs.Close();

        return output;
    }
}
