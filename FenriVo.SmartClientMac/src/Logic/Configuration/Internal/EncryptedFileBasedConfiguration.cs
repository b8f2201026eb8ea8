/*
 * Adds AES encryption to file-based configuration, using the process-wide key and IV held by
 * MainClass.ConfigurationFileEncryptionInformation. When that is null, loading and saving use the
 * plain JSON of the base class. Loading tries decryption first and falls back to reading plain
 * JSON, so files written without encryption still load. When a key exists, saving writes the
 * encrypted form.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    internal abstract class EncryptedFileBasedConfiguration : FileBasedConfiguration
    {
        protected EncryptedFileBasedConfiguration(FilePermission filePermission)
            : base(filePermission)
        {
        }

        protected override void Load(FileInfo filePath)
        {
            if (MainClass.ConfigurationFileEncryptionInformation == null)
            {
                base.Load(filePath);
                return;
            }

            // A missing file is skipped silently, leaving the current property values in place.
            if (filePath.Exists)
            {
                // If the content cannot be decrypted or is not valid JSON, the file is read again
                // as plain JSON. If that also fails, both errors are thrown together.
                try
                {
                    using (Aes aesAlgorithm = CreateAesAlgorithm())
                    using (var fileStream = filePath.OpenRead())
                    using (var decryptingStream = new CryptoStream(fileStream, aesAlgorithm.CreateDecryptor(aesAlgorithm.Key, aesAlgorithm.IV), CryptoStreamMode.Read))
                    using (var decryptedReader = new StreamReader(decryptingStream))
                    {
                        ReadJson(decryptedReader);
                    }
                }
                catch (Exception e1) when (e1 is JsonException || e1 is CryptographicException)
                {
                    // Fallback to pre-encrypted configuration
                    try
                    {
                        base.Load(filePath);
                    }
                    catch (Exception e2)
                    {
                        throw new AggregateException(e1, e2);
                    }
                }
            }
        }

        protected override void Save(FileInfo filePath)
        {
            if (MainClass.ConfigurationFileEncryptionInformation == null)
            {
                base.Save(filePath);
                return;
            }

            // FileMode.Create truncates any existing file before the encrypted JSON is written.
            using (Aes aesAlgorithm = CreateAesAlgorithm())
            using (var fileStream = filePath.Open(FileMode.Create, FileAccess.Write))
            using (var encryptingStream = new CryptoStream(fileStream, aesAlgorithm.CreateEncryptor(aesAlgorithm.Key, aesAlgorithm.IV), CryptoStreamMode.Write))
            using (var writer = new StreamWriter(encryptingStream))
            {
                WriteJson(writer);
            }
        }

        /// <summary>
        /// Returns a new instance on each call, and callers dispose it; the sizes come from the
        /// stored arrays, so 32 bytes gives a 256-bit key and 16 bytes a 128-bit block.
        /// </summary>
        private Aes CreateAesAlgorithm()
        {
            Aes aes = Aes.Create();
            aes.KeySize = MainClass.ConfigurationFileEncryptionInformation.Key.Length * 8;
            aes.BlockSize = MainClass.ConfigurationFileEncryptionInformation.IV.Length * 8;
            aes.Key = MainClass.ConfigurationFileEncryptionInformation.Key.ToArray();
            aes.IV = MainClass.ConfigurationFileEncryptionInformation.IV.ToArray();

            return aes;
        }
    }
}
