/*
 * Global installation settings for the application. These cover identity, versions, run and start
 * modes, host name, ports, TLS switches, the certificate, logging and registration options.
 * Reading goes through IGlobalConfiguration and writing through IGlobalConfigurationUpdater, so
 * consumers can be given read-only access.
 */
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface IGlobalConfiguration
{
    SystemUniqueId SystemId { get; }

    SmartClientInstallerId InstallerId { get; }

    SmartClientInstallerName InstallerName { get; }

    SmartClientPackageVersion PackageVersion { get; }

    ProductVersion ProductVersion { get; }

    RunMode RunMode { get; }

    StartOption StartOption { get; }

    string FQDN { get; }

    ushort RestApiPort { get; }

    ushort IppPort { get; }

    bool EnableTls10 { get; }

    bool EnableTls11 { get; }

    bool EnableTls12 { get; }

    X509Certificate2 Certificate { get; }

    ILoggingConfiguration Logging { get; }

    string SilentUserRegistrationCode { get; }

    bool IgnoreSystemLoginInformation { get; }

    bool UsePublicPrintMode { get; }
}

/// <summary>
/// Every setting is replaced in one call; there is no per-field update.
/// </summary>
public interface IGlobalConfigurationUpdater
{
    void Update(RunMode runMode
        , StartOption startOption
        , SmartClientInstallerId installerId
        , SmartClientInstallerName installerName
        , SmartClientPackageVersion packageVersion
        , ProductVersion productVersion
        , string fqdn
        , ushort restApiPort
        , ushort ippPort
        , bool enableTls10
        , bool enableTls11
        , bool enableTls12
        , X509Certificate2 certificate
        , ILoggingConfiguration logging
        , string silentUserRegistrationCode
        , bool ignoreSystemLoginInformation
        , bool usePublicPrintMode);
}

/// <summary>
/// EnumMember values set the serialized text for serializers that honor them. Each value equals the
/// member name, so renaming a member needs the old value kept to stay compatible with stored
/// configuration.
/// </summary>
public enum RunMode
{
    [EnumMember(Value = "SmartClientForUniflowOnline")]
    SmartClientForUniflowOnline,

    [EnumMember(Value = "IppServerForUniflowServer")]
    IppServerForUniflowServer,

    [EnumMember(Value = "SmartClientWithIppForUniflowOnline")]
    SmartClientWithIppForUniflowOnline
}

/// <summary>
/// As with RunMode, the serialized names come from EnumMember values, not from the member
/// identifiers.
/// </summary>
public enum StartOption
{
    [EnumMember(Value = "Direct")]
    Direct,

    [EnumMember(Value = "Reboot")]
    Reboot,

    [EnumMember(Value = "Registration")]
    Registration,

    [EnumMember(Value = "Manual")]
    Manual
}
