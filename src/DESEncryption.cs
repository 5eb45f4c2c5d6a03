/*
 * Encrypts and decrypts strings with DES, using a key derived from the password by PBKDF2
 * (Rfc2898DeriveBytes with 1000 iterations). Encrypt puts a fresh random 8-byte IV in front of the
 * ciphertext and Base64-encodes both. TryDecrypt takes the IV from the first 8 bytes, derives the
 * same key and decrypts the rest, so both methods depend on this layout and on the iteration
 * count.
 */
using System;
using System.IO;
using System.Security.Cryptography;

public class DESEncryption
{
    /// <summary>
    /// Both methods derive the key with this count, so changing it makes previously encrypted data
    /// unreadable.
    /// </summary>
    private const int Iterations = 1000;

    public static string Encrypt(string plainText, string password)
    {
        if (plainText == null)
        {
            throw new ArgumentNullException("plainText");
        }

        if (string.IsNullOrEmpty(password))
        {
            throw new ArgumentNullException("password");
        }

        DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

        // The random IV also serves as the PBKDF2 salt, so encrypting the same text with the same
        // password gives different output each time.
        DES.GenerateIV();

        Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, DES.IV, Iterations);
        byte[] key = rfc2898DeriveBytes.GetBytes(8);


        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, DES.CreateEncryptor(key, DES.IV), CryptoStreamMode.Write))
            {
                // The IV is written straight to the memory stream ahead of any cipher output, so
                // it is stored unencrypted. A 5-byte UTF-8 text becomes 8 IV bytes plus one padded
                // 8-byte block, which is 16 bytes or 24 Base64 characters.
                memoryStream.Write(DES.IV, 0, DES.IV.Length);
                byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                // Writes the padded final block before the buffer is read; without this the last
                // block would be missing from the result.
                cryptoStream.FlushFinalBlock();

                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }

    public static bool TryDecrypt(string cipherText, string password, out string plainText)
    {
        // Null or empty input gives false with empty text instead of throwing.
        if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password))
        {
            plainText = string.Empty;
            return false;
        }

        try
        {
            byte[] cipherBytes = System.Convert.FromBase64String(cipherText);

            using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
            {
                DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

                byte[] iv = new byte[8];
                // After this read, the stream sits at the first ciphertext byte, where the
                // decrypting CryptoStream begins.
                memoryStream.Read(iv, 0, iv.Length);

                Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, iv, Iterations);
                byte[] key = rfc2898DeriveBytes.GetBytes(8);

                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, DES.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                {
                    using (StreamReader reader = new StreamReader(cryptoStream))
                    {
                        plainText = reader.ReadToEnd();
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any failure, such as invalid Base64 or a padding error from a wrong password or
            // damaged data, is printed to the console and reported as false with empty text.
            Console.WriteLine(e);
            plainText = string.Empty;
            return false;
        }
    }
}
