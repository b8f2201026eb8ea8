/*
 * Supplies the AES key and IV used to encrypt configuration files, kept together as one 48-byte
 * value in the macOS keychain under an internet-password record with a fixed server name.
 * TryGetOrCreate first looks for an existing record of the right length. Only if none is found
 * does it generate a new 256-bit key and 128-bit IV, add them to the keychain and read them back
 * through the same lookup. Both paths therefore return data split by TryGet in the same way.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Foundation;
using Security;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    public class ConfigurationFileEncryptionInformation
    {
        public ReadOnlyMemory<byte> IV { get; private set; }
        public ReadOnlyMemory<byte> Key { get; private set; }

        public static ConfigurationFileEncryptionInformation TryGetOrCreate()
        {
            // Returns null when no valid record exists and the newly added one cannot be read back
            // either.
            return TryGet() ?? TryCreate();
        }

        private static ConfigurationFileEncryptionInformation TryCreate()
        {
            using (var aesAlgorithm = Aes.Create())
            {
                aesAlgorithm.KeySize = 256;
                aesAlgorithm.BlockSize = 128;
                aesAlgorithm.GenerateKey();
                aesAlgorithm.GenerateIV();

                // The key is followed by the IV, 32 + 16 = 48 bytes, which is the layout TryGet
                // expects when it splits the value.
                var keyAndIV = new byte[aesAlgorithm.Key.Length + aesAlgorithm.IV.Length];
                aesAlgorithm.Key.CopyTo(keyAndIV, 0);
                aesAlgorithm.IV.CopyTo(keyAndIV, aesAlgorithm.Key.Length);

                var inInformationRecord = new SecRecord(SecKind.InternetPassword)
                {
                    Accessible = SecAccessible.AlwaysThisDeviceOnly,
                    KeySizeInBits = keyAndIV.Length * 8,
                    KeyClass = SecKeyClass.Symmetric,
                    CanEncrypt = true,
                    CanDecrypt = true,
                    Server = "com.nt-ware.SmartClient",
                    ValueData = NSData.FromArray(keyAndIV)
                };

                SecKeyChain.Add(inInformationRecord);

                // Reading the record back, instead of returning the generated values, makes the
                // result null if the keychain did not keep it.
                return TryGet();
            }
        }

        private static ConfigurationFileEncryptionInformation TryGet()
        {
            byte[] key = new byte[32];
            byte[] iv = new byte[16];

            SecRecord inInformationRecord = SecKeyChain.QueryAsRecord(new SecRecord(SecKind.InternetPassword)
            {
                Server = "com.nt-ware.SmartClient"
            }, out var _);

            // A record of any other length counts as absent, so TryGetOrCreate creates and adds a
            // new one.
            if (inInformationRecord != null && inInformationRecord.ValueData.Length == (32 + 16))
            {
                NSData valueData = inInformationRecord.ValueData;
                var data = new byte[48];
                Marshal.Copy(valueData.Bytes, data, 0, data.Length);

                // Bytes 0–31 become the key and bytes 32–47 the IV.
                Buffer.BlockCopy(data, 0, key, 0, key.Length);
                Buffer.BlockCopy(data, key.Length, iv, 0, iv.Length);

                return new ConfigurationFileEncryptionInformation()
                {
                    Key = key,
                    IV = iv
                };
            }

            return null;
        }
    }
}
