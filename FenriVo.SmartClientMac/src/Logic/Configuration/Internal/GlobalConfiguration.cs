/*
 * Represents installation-wide settings read from a JSON file that all users can read and only the
 * owner can write. The public constructor loads the existing file and rejects it when no
 * certificate was read. CreateNew instead builds an empty instance that saves itself to the file
 * on every Update. SystemId is never persisted: it is read from the machine's platform UUID
 * through ioreg, or set to a random GUID when that read fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    /// <summary>
    /// The class represents global peer configuration in the version for Mac.
    /// </summary>
    internal sealed class GlobalConfiguration : FileBasedConfiguration, IGlobalConfiguration, IGlobalConfigurationUpdater
    {
        public GlobalConfiguration(ISystemConfiguration systemConfiguration)
            : this(systemConfiguration, false)
        {
            // A missing certificate counts as an invalid file, including when neither the file nor
            // its temp copy exists.
            if (Certificate == null)
            {
                throw new InvalidDataException(string.Format("Global configuration file '{0}' is invalid.",
                    systemConfiguration.GlobalConfigurationPath));
            }
        }

        /// <summary>
        /// Only created instances subscribe to ConfigurationChanged, so Update on a loaded instance
        /// changes memory only.
        /// </summary>
        private GlobalConfiguration(ISystemConfiguration systemConfiguration, bool create)
            : base(FilePermission.ReadAllWriteOwner)
        {
            if (create)
            {
                // Only the folder is created here; the file is first written when Update raises a
                // change.
                systemConfiguration.GlobalConfigurationFolder.Create();
                ConfigurationChanged += (sender, args) =>
                    SaveWithFallback(systemConfiguration.GlobalConfigurationPath);
            }
            else
            {
                LoadWithFallback(systemConfiguration.GlobalConfigurationPath);
            }

            // SystemId is not saved to the config file anymore (but loaded from system)
            if (SystemId == null)
            {
                // SystemId is ignored by JSON, so it is still null at this point and this runs on
                // every construction, starting a shell process each time.
                SystemId = GetSystemUniqueId();
            }
        }

        [JsonIgnore]
        public SystemUniqueId SystemId { get; private set; }

        [JsonProperty("InstallerId")]
        public SmartClientInstallerId InstallerId { get; private set; }

        [JsonProperty(nameof(InstallerName))]
        public SmartClientInstallerName InstallerName { get; private set; }

        [JsonProperty(nameof(PackageVersion))]
        public SmartClientPackageVersion PackageVersion { get; private set; }

        [JsonProperty(nameof(ProductVersion))]
        public ProductVersion ProductVersion { get; private set; }

        [JsonProperty(nameof(RunMode))]
        public RunMode RunMode { get; private set; }

        [JsonProperty(nameof(StartOption))]
        public StartOption StartOption { get; private set; }

        [JsonProperty(nameof(FQDN))]
        public string FQDN { get; private set; }

        /// <summary>
        /// These defaults apply when the file omits the value; otherwise Populate overwrites them.
        /// </summary>
        [JsonProperty(nameof(RestApiPort))]
        public ushort RestApiPort { get; private set; } = 8443;

        [JsonProperty(nameof(IppPort))]
        public ushort IppPort { get; private set; } = 8631;

        [JsonProperty(nameof(EnableTls10))]
        public bool EnableTls10 { get; private set; } = true;

        [JsonProperty(nameof(EnableTls11))]
        public bool EnableTls11 { get; private set; } = true;

        [JsonProperty(nameof(EnableTls12))]
        public bool EnableTls12 { get; private set; } = true;

        [JsonProperty(nameof(Certificate))]
        [JsonConverter(typeof(X509CertificateJsonConverter))]
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>
        /// Keeps Logging non-null even when the file has no Logging section.
        /// </summary>
        [JsonProperty(nameof(Logging))]
        public ILoggingConfiguration Logging { get; private set; } = LoggingConfiguration.CreateDefault();

        [JsonProperty("SilentUserRegistration")]
        public string SilentUserRegistrationCode { get; private set; }

        [JsonProperty(nameof(IgnoreSystemLoginInformation))] 
        public bool IgnoreSystemLoginInformation { get; private set; }

        [JsonProperty("UsePublicPrintMode")]
        public bool UsePublicPrintMode { get; private set; }

        public static GlobalConfiguration CreateNew(ISystemConfiguration systemConfiguration)
        {
            return new GlobalConfiguration(systemConfiguration, true);
        }

        public void Update(RunMode runMode, StartOption startOption, SmartClientInstallerId installerId,
            SmartClientInstallerName installerName, SmartClientPackageVersion packageVersion, ProductVersion productVersion,
            string fqdn, ushort restApiPort, ushort ippPort,
            bool enableTls10, bool enableTls11, bool enableTls12, X509Certificate2 certificate, ILoggingConfiguration logging, string silentUserRegistrationCode, 
            bool ignoreSystemLoginInformation, bool usePublicPrintMode)
        {
            RunMode = runMode;
            StartOption = startOption;
            InstallerId = installerId;
            InstallerName = installerName;
            PackageVersion = packageVersion;
            ProductVersion = productVersion;
            FQDN = fqdn;
            RestApiPort = restApiPort;
            IppPort = ippPort;
            EnableTls10 = enableTls10;
            EnableTls11 = enableTls11;
            EnableTls12 = enableTls12;
            Certificate = certificate;
            // A null logging argument keeps the current logging settings; every other argument is
            // assigned as given, null included.
            Logging = logging ?? Logging;

            SilentUserRegistrationCode = silentUserRegistrationCode;
            IgnoreSystemLoginInformation = ignoreSystemLoginInformation;
            UsePublicPrintMode = usePublicPrintMode;

            NotifyConfigurationChanged();
        }

        private static SystemUniqueId TryReadSystemUniqueId()
        {
            var info = new ProcessStartInfo();
            info.FileName = "sh";
            // Runs ioreg for the platform device entry, keeps the IOPlatformUUID line and takes
            // the text after '=', which still carries surrounding spaces and quotes.
            info.Arguments = "-c \"ioreg -rd1 -c IOPlatformExpertDevice | awk '/IOPlatformUUID/' | cut -d= -f2\"";
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.RedirectStandardInput = true;
            info.UserName = Environment.UserName;

            var sb = new StringBuilder();
            using (var proc = Process.Start(info) )
            {
                proc.WaitForExit();
                sb.Append(proc.StandardOutput.ReadToEnd());
            }

            // For example, ' "<uuid>"' becomes '<uuid>' after whitespace and then quotes are
            // trimmed.
            var uuid = sb.ToString().Trim().Trim('"');
            if (!SystemUniqueId.IsValid(uuid))
            {
                // Empty or malformed output returns null, so the caller generates a random id.
                return null;
            }

            return StrongGuid<SystemUniqueId>.Parse(uuid);
        }

        private SystemUniqueId GetSystemUniqueId()
        {
            // A random id differs on every run, unlike the hardware UUID.
            return TryReadSystemUniqueId()
                   ?? new SystemUniqueId(Guid.NewGuid());
        }
    }
}
