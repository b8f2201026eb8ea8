/*
 * Keeps the per-user web submission identity in local.websubmission.conf. The identity is an
 * application id and an RSA key pair. On first run the constructor generates these values and
 * writes them before loading the file. Each setter rejects blank values and raises a change
 * notification, and every later change saves the file.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.Utility.Contracts;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using System;
using System.IO;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Prng;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
    internal class LocalWebSubmissionConfiguration : Configuration, ILocalWebSubmissionConfiguration
    {
        public LocalWebSubmissionConfiguration(ISystemConfiguration systemConfiguration) : base(FilePermission.ReadWriteOwner)
        {
            if (!systemConfiguration.LocalWebSubmissionConfigurationPath.Directory.Exists)
            {
                systemConfiguration.LocalWebSubmissionConfigurationPath.Directory.Create();
            }

            // The saving handler is attached only at the end of the constructor. A missing file is
            // therefore generated and written explicitly here.
            if (!systemConfiguration.LocalWebSubmissionConfigurationPath.Exists)
            {
                CreateNewLocalWebSubmissionConfiguration();
                Save(systemConfiguration.LocalWebSubmissionConfigurationPath);

            }

            // Both a freshly written file and an existing one go through the same Load, so the
            // in-memory values always come from disk.
            Load(systemConfiguration.LocalWebSubmissionConfigurationPath);
            ConfigurationChanged += (sender, args) => Save(systemConfiguration.LocalWebSubmissionConfigurationPath);
        }

        /// <summary>
        /// Lets Json.NET build an instance without running the file-handling constructor.
        /// </summary>
        [JsonConstructor]
        private LocalWebSubmissionConfiguration() : base(FilePermission.ReadWriteOwner)
        {
        }

        [JsonProperty("AppId")]
        public string AppId
        {
            get => appId;
            set
            {
                // Null, empty or whitespace-only values throw ArgumentException, and the field
                // keeps its old value. The same rule applies to both key setters below.
                Contract.Requires<ArgumentException>(!String.IsNullOrWhiteSpace(value));

                appId = value;
                NotifyConfigurationChanged();
            }
        }

        [JsonProperty("RsaPrivateKey")]
        public string RsaPrivateKey
        {
            get => rsaPrivateKey;
            set
            {
                Contract.Requires<ArgumentException>(!String.IsNullOrWhiteSpace(value));

                rsaPrivateKey = value;
                NotifyConfigurationChanged();
            }
        }

        [JsonProperty("RsaPublicKey")]
        public string RsaPublicKey
        {
            get => rsaPublicKey;
            set
            {
                Contract.Requires<ArgumentException>(!String.IsNullOrWhiteSpace(value));

                rsaPublicKey = value;
                NotifyConfigurationChanged();
            }
        }

        private string appId;

        private string rsaPrivateKey;

        private string rsaPublicKey;

        private void CreateNewLocalWebSubmissionConfiguration()
        {
            // The "N" format gives 32 hexadecimal digits with no hyphens or braces.
            AppId = Guid.NewGuid().ToString("N");
            //Create Key
            var random = new SecureRandom(new CryptoApiRandomGenerator());
            var keyGen = new RsaKeyPairGenerator();
            // The key size is 2048 bits, independent of AuthorizationKeyLength in the peer
            // configuration.
            keyGen.Init(new KeyGenerationParameters(random, 2048));
            // Key generation draws its randomness from the SecureRandom built above.
            var pair = keyGen.GenerateKeyPair();
            // * Turn Public Key into string
            var sw = new System.IO.StringWriter();
            // The public key is stored as PEM text, including its BEGIN/END header lines.
            var pemWriter = new PemWriter(sw);
            pemWriter.WriteObject(pair.Public);
            pemWriter.Writer.Flush();
            RsaPublicKey = sw.ToString();
            // * Turn Private Key into string
            var privateKeyInfo = PrivateKeyInfoFactory.CreatePrivateKeyInfo(pair.Private);
            // The private key is stored as a PKCS#8 PrivateKeyInfo structure, DER-encoded and then
            // Base64-encoded, with no PEM headers.
            byte[] serializedPrivateBytes = privateKeyInfo.ToAsn1Object().GetDerEncoded();
            RsaPrivateKey = Convert.ToBase64String(serializedPrivateBytes);
        }
    }
}
