namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using System.Security.Cryptography.X509Certificates;
    using JetBrains.Annotations;

    /// <summary>
    /// Central interface for accessing global configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access all global configuration values.")]
    public interface IGlobalConfiguration
    {
        /// <summary>Gets the SMARTClient system identifier.</summary>
        SystemUniqueId SystemId { get; }

        /// <summary>Gets the SMARTClient installer identifier.</summary>
        SmartClientInstallerId InstallerId { get; }

        /// <summary>Gets the name of the SMARTClient installer that was originally used to set up SMARTClient.</summary>
        SmartClientInstallerName InstallerName { get; }

        /// <summary>Gets the SMARTClient package version (i.e. the SMARTClient installer package the original configuration was taken from).</summary>
        SmartClientPackageVersion PackageVersion { get; }

        /// <summary>Gets the version of the installed set of SMARTClient packages.</summary>
        ProductVersion ProductVersion { get; }

        /// <summary>Gets the run mode.</summary>
        RunMode RunMode { get; }

        /// <summary>Gets the start option.</summary>
        StartOption StartOption { get; }

        /// <summary>Gets the internet domain name.</summary>
        string FQDN { get; }

        /// <summary>Gets the IP port for the localhost REST API web service.</summary>
        ushort RestApiPort { get; }

        /// <summary>Gets the IP port for the localhost IPP print spooler service.</summary>
        ushort IppPort { get; }

        /// <summary>Gets a value indicating whether the SSL/TLS 1.0 protocol is available to use for the combined server (used by Internet Information Services as well as Kestrel) as well as for the TLS client.</summary>
        bool EnableTls10 { get; }

        /// <summary>Gets a value indicating whether the TLS 1.1 protocol is available to use for the combined server (used by Internet Information Services as well as Kestrel) as well as for the TLS client.</summary>
        bool EnableTls11 { get; }

        /// <summary>Gets a value indicating whether the TLS 1.2 protocol is available to use for the combined server (used by Internet Information Services as well as Kestrel) as well as for the TLS client.</summary>
        bool EnableTls12 { get; }

        /// <summary>Gets the X509 certificate store location; if specified, the certificate will be located in the given store; if not, it will be loaded from the given file. If this is null, no certificate will be used meaning that operating in HTTPS mode will not be possible.</summary>
        X509Certificate2 Certificate { get; }

        /// <summary>Gets an object V of the interface ILoggingConfiguration; is used to configure the SMARTClient logging system. The value of Level is calculated as follows, whereby X stands for the lowest, O for the Off level and [MIN, MAX] for the range between MIN (lowest) and MAX (highest): Default: This is the default logging level for all processes that act as services (i.e. do not provide a GUI). If Default equals NotSet, the value of Level is set to equal MIN. Verbose: This is the default logging level for all processes that provide a GUI. If Verbose equals NotSet, the value of Level is set to equal MAX. V.Level [MIN,MAX] == V.Default != NotSet ............... V.Level = V.Default V.Level [MIN,MAX] == (V.Verbose != NotSet) != NotSet ... V.Level = V.Verbose, for processes that act as services V.Level [MIN,MAX] == (V.Verbose != NotSet) != NotSet ... V.Level = V.Verbose, for processes that provide a GUI V.Level [MIN,MAX] == (V.Verbose == NotSet) != NotSet ... V.Level = MAX, for processes that provide a GUI V.Level == NotSet and V.Verbose == NotSet ................ V.Level = MIN V.Level == X and V.Verbose == NotSet and V.Level is NOT changed during runtime ......................: V.Level = MIN V.Level == X and V.Verbose == NotSet and V.Level is changed during runtime via the Diagnostics LogLevel button .: V.Level = O</summary>
        ILoggingConfiguration Logging { get; }

        /// <summary>Gets a value indicating either the silent user registration code or null.</summary>
        string SilentUserRegistrationCode { get; }

        /// <summary>Gets a value indicating whether the UUOQ and the secure print queues shall not require any care of the available login information.</summary>
        bool IgnoreSystemLoginInformation { get; }
    }

    /// <summary>
    /// Central interface for updating global configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to update the global configuration values of SMARTClient.")]
    public interface IGlobalConfigurationUpdater
    {
        /// <summary>
        /// Update all global configuration values.
        /// </summary>
        /// <param name="runMode">Intended execution mode</param>
        /// <param name="startOption">Selected start option</param>
        /// <param name="installerId">Client installer identifier</param>
        /// <param name="installerName">Installer name</param>
        /// <param name="packageVersion">Client package version</param>
        /// <param name="productVersion">Product version</param>
        /// <param name="fqdn">Fully qualified domain name</param>
        /// <param name="restApiPort">REST API service TCP port</param>
        /// <param name="ippPort">IPP service TCP port</param>
        /// <param name="enableTls10">Is TLS 1.0 enabled?</param>
        /// <param name="enableTls11">Is TLS 1.1 enabled?</param>
        /// <param name="enableTls12">Is TLS 1.2 enabled?</param>
        /// <param name="certificate">Client authentication certificate</param>
        /// <param name="logging">Logging configuration</param>
        /// <param name="silentUserRegistrationCode">Silent user registration code</param>
        /// <param name="ignoreSystemLoginInformation">Ignore system login information</param>
        void Update(
            RunMode runMode,
            StartOption startOption,
            SmartClientInstallerId installerId,
            SmartClientInstallerName installerName,
            SmartClientPackageVersion packageVersion,
            ProductVersion productVersion,
            string fqdn,
            ushort restApiPort,
            ushort ippPort,
            bool enableTls10,
            bool enableTls11,
            bool enableTls12,
            X509Certificate2 certificate,
            ILoggingConfiguration logging,
            string silentUserRegistrationCode,
            bool ignoreSystemLoginInformation);
    }
}
