/*
 * Builds the configuration written into an installation package from command-line options. The
 * constructor creates a private Unity container and registers installation logic. It picks
 * web-submission or standard configuration data by run mode, then resolves the global
 * configuration updater and name service. CreateConfiguration checks the required options and
 * fills the global configuration with parsed values and defaults plus a newly generated
 * self-signed certificate. It then updates the peer settings, and the web-submission settings when
 * all three of those options are given. Disposing the creator disposes its container.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using McMaster.Extensions.CommandLineUtils;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.System;
using FenriVo.SmartClientMac.Logic.Configuration;
using Unity;
using FenriVo.SmartClient.Shared.Logic;

namespace FenriVo.SmartClientMac
{
    /// <summary>
    /// Generates a personalized configuration. It is not present in the standard UnityContainer.
    /// </summary>
    internal sealed class GlobalConfCreator : ManagedResource
    {
        private readonly IGlobalConfigurationUpdater globalConfiguration;
        private readonly INameService nameService;
        private readonly RunMode runMode;
        /// <summary>
        /// Owned by this instance and disposed in DisposeManaged; the registrations made in the
        /// constructor decide which updaters CreateConfiguration receives.
        /// </summary>
        private readonly IUnityContainer container = new UnityContainer();

        internal GlobalConfCreator(RunMode runMode)
        {
            this.runMode = runMode;
            container.RegisterLogicForSmartClientInstallation();
			
			// Only RunMode.IppServerForUniflowServer uses web-submission configuration data; every
			// other run mode uses the standard data.
			if (runMode != RunMode.IppServerForUniflowServer)
				container.RegisterConfigurationDataForSmartClientInstallation();
			else
				container.RegisterConfigurationDataForWebSubmissionClientInstallation();
			
            globalConfiguration = container.Resolve<IGlobalConfigurationUpdater>();
            nameService = container.Resolve<INameService>();
        }

        protected override void DisposeManaged()
        {
            container.Dispose();
        }

        internal void CreateConfiguration(
	        CommandOption startOption, 
	        CommandOption fqdn, 
	        CommandOption restApiPort, 
	        CommandOption ippPort, 
	        CommandOption uniFlowOnlineDomainName, 
	        CommandOption credentialsRenewalPeriod,
	        CommandOption silentUserRegistrationCode,
	        CommandOption installerId,
	        CommandOption installerName,
	        CommandOption productVersion,
	        CommandOption packageVersion,
	        CommandOption ignoreSystemLoginInformation,
	        CommandOption usePublicPrintMode,
	        CommandOption webSubmission,
	        CommandOption webSubmissionUploadCps,
	        CommandOption webSubmissionUseHandshakeProtocol
        )
        {
	        
	        // Installer id, installer name, both versions, start option and domain name must be
	        // given, with ArgumentException as the contract's exception type; the remaining
	        // options are optional.
	        Contract.Requires<ArgumentException>(installerId.HasValue());
	        Contract.Requires<ArgumentException>(installerName.HasValue());
	         Contract.Requires<ArgumentException>(productVersion.HasValue());
	          Contract.Requires<ArgumentException>(packageVersion.HasValue());
	       
            Contract.Requires<ArgumentException>(startOption.HasValue());
            // Defaults applied below when an option is absent: REST port 8443, IPP port 8631,
            // ignoreSystemLoginInformation true and usePublicPrintMode false. The booleans also
            // fall back when the text is not a valid bool, e.g. "yes" gives true for the first. A
            // port such as 70000 makes ushort.Parse throw an OverflowException.
            Contract.Requires<ArgumentException>(uniFlowOnlineDomainName.HasValue());
			
            // Passing null to use the actual FQDN
			var newFqdn = fqdn.HasValue() ? fqdn.Value() : null;
			
			// Initial generation of GlobalConfiguration, the important bit is the runMode which decides
			// whether the correct channels are automatically switched on or not.
			globalConfiguration.Update(
				runMode: this.runMode,
				startOption: MapStartOptionConfiguration(startOption),
				installerId: StrongGuid<SmartClientInstallerId>.Parse(installerId.Value()), // must match with InstallerController, can't be generated because it must match with the configuration's installer.json in the package
				installerName: new SmartClientInstallerName(installerName.Value()), // must match with InstallerController, can't be generated because it must match with the configuration's installer.json in the package
				packageVersion: new SmartClientPackageVersion(packageVersion.Value()),
				productVersion: new ProductVersion(productVersion.Value()),
				fqdn: newFqdn,
				restApiPort: restApiPort.HasValue() ? ushort.Parse(restApiPort.Value()) : (ushort) 8443,
				ippPort: ippPort.HasValue() ? ushort.Parse(ippPort.Value()) : (ushort) 8631,
				enableTls10: false,
				enableTls11: false,
				enableTls12: true,
				certificate: GenerateCertificate(newFqdn), // We build with a new certificate because on Mac we always build a new package.
				logging: null, // Stays the same
				silentUserRegistrationCode: silentUserRegistrationCode.HasValue() ? silentUserRegistrationCode.Value() : null,
				ignoreSystemLoginInformation: bool.TryParse(ignoreSystemLoginInformation.Value(), out var parsedIgnoreSystemLoginInformation)
					? parsedIgnoreSystemLoginInformation
					: true,
				usePublicPrintMode: bool.TryParse(usePublicPrintMode.Value(), out var parsedUsePublicPrintMode)
					? parsedUsePublicPrintMode
					: false
			);

			// Key length and manual authorization are passed as default. Without the option, the
			// renewal period is 28 * 24 * 60 = 40320. A non-numeric or negative value makes
			// uint.Parse throw.
			container.Resolve<IPeerConfigurationUpdater>().Update(
				authorizationKeyLength: default,
				manualAuthorization: default,
				credentialsRenewalPeriod: credentialsRenewalPeriod.HasValue() ? uint.Parse(credentialsRenewalPeriod.Value()) : 28 * 24 * 60, // 28 days is the value we use at UniFlow Online,
				uniFlowOnlineDomainName: uniFlowOnlineDomainName.Value()
			);

			// Web submission is configured only when all three options are present, and otherwise
			// left untouched; unparsable booleans here fall back to true.
			if (webSubmission.HasValue() && webSubmissionUploadCps.HasValue() && webSubmissionUseHandshakeProtocol.HasValue())
			{
				container.Resolve<IWebSubmissionConfigurationUpdater>().Update(
					webSubmission.Value(),
					bool.TryParse(webSubmissionUploadCps.Value(), out var parsedWebSubmissionUploadCps) ? parsedWebSubmissionUploadCps : true,
					bool.TryParse(webSubmissionUseHandshakeProtocol.Value(), out var parsedWebSubmissionUseHandshakeProtocol) ? parsedWebSubmissionUseHandshakeProtocol : true
					);
			}
        }

        private StartOption MapStartOptionConfiguration(CommandOption startOptionCommandOption)
        {
	        // Matching is exact and case-sensitive, so "Direct" is rejected with an
	        // ArgumentException.
	        switch (startOptionCommandOption.Value())
	        {
		        case "direct":
			        return StartOption.Direct;
		        case "reboot":
		        	return StartOption.Reboot;
		        case "registration":
			        return StartOption.Registration;
		        case "manual":
			        return StartOption.Manual;
			}

			throw new ArgumentException("startOptionCommandOption has invalid value '" + startOptionCommandOption.Value() + "'");
		}

		private X509Certificate2 GenerateCertificate(String fqdn)
        {
	        // Without an explicit FQDN, the name service's FQDN becomes the common name; the
	        // certificate is self-signed, so issuer and subject are the same name.
	        X509Name certName = new X509Name("CN=" + (fqdn ?? nameService.FQDN));

	        // Validity starts at today's midnight UTC and runs for 100 years.
	        DateTime notBefore = DateTime.UtcNow.Date;

	        var random = new SecureRandom(new CryptoApiRandomGenerator());
	        var keypairGenerator = new RsaKeyPairGenerator();
	        // A fresh 2048-bit RSA key pair is generated on every call.
	        keypairGenerator.Init(new KeyGenerationParameters(random, 2048));
	        var keypair = keypairGenerator.GenerateKeyPair();

	        var certGen = new X509V3CertificateGenerator();
	        // The extended key usage allows server authentication only and is marked critical.
	        certGen.AddExtension(X509Extensions.ExtendedKeyUsage.Id, true, new ExtendedKeyUsage(new[]
	        {
		        KeyPurposeID.id_kp_serverAuth
		    }));
	        // The serial number is random in 1 through Int64.MaxValue, drawn from the same
	        // SecureRandom as the key.
	        certGen.SetSerialNumber(BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(Int64.MaxValue), random));
	        certGen.SetIssuerDN(certName);
	        certGen.SetSubjectDN(certName);
	        certGen.SetNotBefore(notBefore);
	        certGen.SetNotAfter(notBefore.AddYears(100));
	        certGen.SetPublicKey(keypair.Public);

	        // Signed with SHA-512 RSA using the certificate's own private key.
	        Org.BouncyCastle.X509.X509Certificate certificate = certGen.Generate(new Asn1SignatureFactory("SHA512WITHRSA", keypair.Private, random));

	        Pkcs12Store p12Store = new Pkcs12StoreBuilder().SetUseDerEncoding(true).Build();
	        X509CertificateEntry certEntry = new X509CertificateEntry(certificate);

	        p12Store.SetCertificateEntry(certificate.SubjectDN.ToString(), certEntry);
	        // The key entry is stored under the subject name plus "_key" and chained to the
	        // certificate, so the PKCS#12 bundle carries the private key.
	        p12Store.SetKeyEntry(certificate.SubjectDN + "_key", new AsymmetricKeyEntry(keypair.Private), new[]
	        {
		        certEntry
	        });

	        using (MemoryStream memStream = new MemoryStream())
	        {
		        // The bundle is saved and reloaded with an empty password, which must match on
		        // both calls for the key to be read back.
		        p12Store.Save(memStream, string.Empty.ToCharArray(), new SecureRandom());

		        memStream.Seek(0, SeekOrigin.Begin);
		        // Exportable and PersistKeySet keep the private key exportable and persisted after
		        // loading into X509Certificate2.
		        return new X509Certificate2(memStream.ToArray(), string.Empty, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
	        }
        }
    }
}
