/*
 * Holds an app id and an RSA key pair in an owner-only plain JSON file, and generates them on
 * first run. When the file is missing, the constructor creates a random id and a 2048-bit key
 * pair, saves them, and then loads the file as on any later start. It subscribes to changes only
 * after that, so each later property assignment rewrites the file.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.Utility.Contracts;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    internal class LocalWebSubmissionConfiguration : FileBasedConfiguration, ILocalWebSubmissionConfiguration
    {
        private string appId;
        private string rsaPrivateKey;
        private string rsaPublicKey;

        public LocalWebSubmissionConfiguration(ISystemConfiguration systemConfiguration)
            : base(FilePermission.ReadWriteOwner)
        {
            if (!systemConfiguration.LocalWebSubmissionConfigurationPath.Directory.Exists)
            {
                systemConfiguration.LocalWebSubmissionConfigurationPath.Directory.Create();
            }

            if (!systemConfiguration.LocalWebSubmissionConfigurationPath.Exists)
            {
                // No handler is attached yet, so the setters' notifications save nothing; the
                // explicit save follows.
                CreateNewLocalWebSubmissionConfiguration();

                SaveWithFallback(systemConfiguration.LocalWebSubmissionConfigurationPath);
            }

            // Loading goes through the validating setters, so a blank or null value in the file
            // fails their contract; their notifications have no effect yet.
            LoadWithFallback(systemConfiguration.LocalWebSubmissionConfigurationPath);

            ConfigurationChanged += (sender, args) =>
                SaveWithFallback(systemConfiguration.LocalWebSubmissionConfigurationPath);
        }

        /// <summary>
        /// Used only when the serializer must create an instance; it loads nothing and attaches no
        /// save handler.
        /// </summary>
        [JsonConstructor]
        private LocalWebSubmissionConfiguration()
            : base(FilePermission.ReadWriteOwner)
        {
        }

        [JsonProperty(nameof(AppId))]
        public string AppId
        {
            get => appId;
            set
            {
                // Each setter rejects null, empty or whitespace values and then raises a change,
                // so once the constructor subscribes, every assignment saves the file.
                Contract.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(value));
                appId = value;

                NotifyConfigurationChanged();
            }
        }

        [JsonProperty(nameof(RsaPrivateKey))]
        public string RsaPrivateKey
        {
            get => rsaPrivateKey;
            set
            {
                Contract.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(value));
                rsaPrivateKey = value;

                NotifyConfigurationChanged();
            }
        }

        [JsonProperty(nameof(RsaPublicKey))]
        public string RsaPublicKey
        {
            get => rsaPublicKey;
            set
            {
                Contract.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(value));
                rsaPublicKey = value;

                NotifyConfigurationChanged();
            }
        }

        private void CreateNewLocalWebSubmissionConfiguration()
        {
            // The "N" format gives 32 hex digits without hyphens.
            AppId = Guid.NewGuid().ToString("N");

            var secureRandom = new SecureRandom(new CryptoApiRandomGenerator());
            var keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(new KeyGenerationParameters(secureRandom, 2048));
            var keyPair = keyPairGenerator.GenerateKeyPair();

            TextWriter publicKeyWriter = new StringWriter();
            var publicKeyPemWriter = new PemWriter(publicKeyWriter);
            // The public key is stored as PEM text.
            publicKeyPemWriter.WriteObject(keyPair.Public);
            publicKeyPemWriter.Writer.Flush();
            RsaPublicKey = publicKeyWriter.ToString();

            // The private key is stored as base64 of its DER-encoded PKCS#8 PrivateKeyInfo, not as
            // PEM.
            var privateKeyInfo = PrivateKeyInfoFactory.CreatePrivateKeyInfo(keyPair.Private);
            var der = privateKeyInfo.ToAsn1Object().GetDerEncoded();
            RsaPrivateKey = Convert.ToBase64String(der);
        }
    }
}
