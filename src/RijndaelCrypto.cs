/*
 * Encrypts and decrypts strings with Rijndael at a 128-bit block size. Text is converted through
 * UTF-8 and ciphertext through Base64. The one-argument overloads use the class's static key and
 * IV, set once in the static constructor, while the three-argument overloads take them from the
 * caller. Both directions push bytes through a CryptoStream that writes into a MemoryStream.
 * Decrypt reverses Encrypt only when it is given the same key and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class RijndaelCrypto
{
    /// <summary>
    /// Used by the one-argument overloads and set by the static constructor before any member runs.
    /// </summary>
    private static byte[] Key;
    private static byte[] Iv;

    static RijndaelCrypto()
    {
        // Placeholder values; supply the real key and IV from secure configuration.
        Key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        Iv = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    }

    public static string Encrypt(string plainText)
    {
        return Encrypt(plainText, Key, Iv);
    }

    public static string Encrypt(string plainText, byte[] key, byte[] iv)
    {
        CryptoStream cryptoStream;
        MemoryStream memoryStream;
        RijndaelManaged rijndaelManaged;
        byte[] array;
        string text = null;
        memoryStream = null;
        cryptoStream = null;
        array = null;
        rijndaelManaged = null;
        // Null input returns null instead of throwing, while an empty string still encrypts to one
        // full padded block of 16 bytes, which is 24 Base64 characters.
        if (plainText == null)
        {
            return null;
        }
        try
        {
            array = Encoding.UTF8.GetBytes(plainText);
            rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.KeySize = 128;
            rijndaelManaged.BlockSize = 128;
            rijndaelManaged.Key = key;
            // The IV must be 16 bytes to match the 128-bit block size, and key and iv are also
            // passed straight to CreateEncryptor below.
            rijndaelManaged.IV = iv;
            memoryStream = new MemoryStream();
            cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateEncryptor(key, iv), CryptoStreamMode.Write);
            cryptoStream.Write(array, 0, array.Length);
            // FlushFinalBlock writes the padded last block, and without it the output would lack
            // that block. For example, 20 input bytes pad to 32, which become 44 Base64
            // characters.
            cryptoStream.FlushFinalBlock();
            byte[] inArray = memoryStream.ToArray();
            text = Convert.ToBase64String(inArray);
        }
        finally
        {
            // Cleanup runs even when encryption throws, in which case the exception propagates and
            // no text is returned.
            if (memoryStream != null)
            {
                memoryStream.Dispose();
                memoryStream = null;
            }

            if (cryptoStream != null)
            {
                cryptoStream.Dispose();
                cryptoStream = null;
            }
        }
        return text;
    }

    public static string Decrypt(string cipherText)
    {
        return Decrypt(cipherText, Key, Iv);
    }

    public static string Decrypt(string cipherText, byte[] key, byte[] iv)
    {
        // Null passes through as null, matching Encrypt.
        if (cipherText == null)
        {
            return null;
        }
        MemoryStream memoryStream = null;
        CryptoStream cryptoStream = null;
        byte[] array;
        byte[] bytes;
        string @string;
        try
        {
            // Relies on the provider's default 128-bit block, CBC mode and PKCS7 padding, which
            // match Encrypt's settings.
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            // Malformed Base64 throws FormatException here, before any stream is created.
            array = Convert.FromBase64String(cipherText);
            memoryStream = new MemoryStream();
            cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateDecryptor(key, iv), CryptoStreamMode.Write);
            cryptoStream.Write(array, 0, array.Length);
            // FlushFinalBlock removes the padding, and a wrong key, wrong IV or truncated input
            // typically fails here with a CryptographicException.
            cryptoStream.FlushFinalBlock();
            bytes = memoryStream.ToArray();
            // The bytes are decoded as UTF-8, the same encoding Encrypt used to produce them.
            @string = Encoding.UTF8.GetString(bytes);
        }
        finally
        {
            if (memoryStream != null)
            {
                memoryStream.Dispose();
                memoryStream = null;
            }

            if (cryptoStream != null)
            {
                cryptoStream.Dispose();
                cryptoStream = null;
            }
        }
        return @string;
    }
}
