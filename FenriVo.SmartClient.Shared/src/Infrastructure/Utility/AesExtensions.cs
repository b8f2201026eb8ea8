/*
 * Decrypts AES data with the settings already on the given Aes instance, either to raw bytes or to
 * text.
 */
using System.IO;
using System.Security.Cryptography;

namespace FenriVo.SmartClient.Shared.Infrastructure.Utility;



/// <summary>
/// Extends the <see cref="Aes"/> class with additional methods.
/// </summary>
public static class AesExtensions {
    public static byte[] Decrypt(this Aes aes, byte[] encrypted) {
        ICryptoTransform decryptor = aes.CreateDecryptor();

        using MemoryStream decryptedStream = new MemoryStream(encrypted);
        using CryptoStream readDecryptionStream = new CryptoStream(decryptedStream, decryptor, CryptoStreamMode.Read);
        using MemoryStream resultStream = new MemoryStream();

        // Decrypted data is pulled through the CryptoStream in 16 KB chunks until Read returns 0,
        // which ends the input.
        byte[] buffer = new byte[16 * 1024];

        while (true) {
            int read = readDecryptionStream.Read(buffer, 0, buffer.Length);

            if (read <= 0) {
                return resultStream.ToArray();
            }

            resultStream.Write(buffer, 0, read);
        }
    }

    public static string DecryptString(this Aes aes, byte[] encrypted) {
        using MemoryStream decryptedStream = new MemoryStream(encrypted);
        using CryptoStream readDecryptionStream = new CryptoStream(decryptedStream, aes.CreateDecryptor(), CryptoStreamMode.Read);
        using StreamReader resultReader = new StreamReader(readDecryptionStream);

        // Trailing '\0' characters are removed, such as those left when the Aes instance uses zero
        // padding.
        return resultReader.ReadToEnd().TrimEnd('\0');
    }
}
