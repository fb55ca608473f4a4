using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the save files in place with AES (fixed game key, a fresh IV written before the data),
/// and gives them back as text.
/// </summary>
public static class SimpleEncryption
{
    private const int IV_SIZE = 16;

    /// <summary>
    /// SHA-256 gives 32 bytes, so this is an AES-256 key, the same on every run.
    /// </summary>
    private static readonly byte[] m_key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("SoV-Save-Key-7f3a91c2"));

    public static void EncryptFile(string path)
    {
        byte[] plain = File.ReadAllBytes(path);

        using (Aes aes = Aes.Create())
        {
            aes.Key = m_key;
            // A new IV on each write, so saving the same contents twice gives different bytes.
            aes.GenerateIV();

            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                // On disk the 16-byte IV comes first, then the ciphertext. With the default PKCS7
                // padding a 100-byte file becomes 112 bytes of cipher, 128 on disk.
                byte[] data = new byte[IV_SIZE + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, data, 0, IV_SIZE);
                Buffer.BlockCopy(cipher, 0, data, IV_SIZE, cipher.Length);
                File.WriteAllBytes(path, data);
            }
        }
    }

    // The decrypted contents of the file as text, without its byte order mark.
    public static string DecryptFile(string path)
    {
        byte[] data = File.ReadAllBytes(path);
        byte[] iv = new byte[IV_SIZE];
        // A file shorter than IV_SIZE bytes makes this copy throw before any decryption.
        Buffer.BlockCopy(data, 0, iv, 0, IV_SIZE);

        using (Aes aes = Aes.Create())
        {
            aes.Key = m_key;
            aes.IV = iv;

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(data, IV_SIZE, data.Length - IV_SIZE);
                return FileTools.GetText(plain);
            }
        }
    }
}
