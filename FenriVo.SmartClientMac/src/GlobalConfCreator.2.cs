/*
 * Writes the installation's initial configuration from command-line options through a private
 * Unity container. The constructor registers logic, picks the configuration data registrations
 * from the run mode, then resolves the global configuration updater and name service.
 * CreateConfiguration checks the required options, then updates global and peer settings and, when
 * all its options are present, web submission settings. Disposing the creator disposes its
 * container.
 */
using System;
using McMaster.Extensions.CommandLineUtils;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClientMac.Logic.Configuration;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.System;
using Unity;

namespace FenriVo.SmartClientMac;

internal sealed class GlobalConfCreator : ManagedResource
{
  /// <summary>
  /// Owned by this instance and disposed in DisposeManaged.
  /// </summary>
  private readonly IUnityContainer container = new UnityContainer();

  private readonly IGlobalConfigurationUpdater globalConfiguration;
  private readonly INameService nameService;

  internal GlobalConfCreator(RunMode runMode)
  {
    container.RegisterLogicForSmartClientInstallation();

    // SmartClientInstallation and PrinterBackend share one registration set; every other run mode
    // gets the web submission data.
    if ((runMode == RunMode.SmartClientInstallation) || (runMode == RunMode.PrinterBackend))
    {
      container.RegisterConfigurationDataForSmartClientInstallation();
    }
    else
    { //web submission
      container.RegisterConfigurationDataForWebSubmissionClientInstallation();
    }

    // Resolved once, after the registrations above.
    globalConfiguration = container.Resolve<IGlobalConfigurationUpdater>();
    nameService = container.Resolve<INameService>();
  }

  protected override void DisposeManaged()
  {
    container.Dispose();
  }

  internal void CreateConfiguration(CommandOption startOption, CommandOption fqdn, CommandOption restApiPort, CommandOption ippPort, CommandOption uniFlowOnlineDomainName, CommandOption credentialsRenewalPeriod, CommandOption silentUserRegistrationCode, CommandOption installerId, CommandOption installerName, CommandOption productVersion, CommandOption packageVersion, CommandOption ignoreSystemLoginInformation, CommandOption usePublicPrintMode, CommandOption webSubmission, CommandOption webSubmissionUploadCps, CommandOption webSubmissionUseHandshakeProtocol)
  {
    // Each of these six options must be present or an ArgumentException is raised before anything
    // is written; the remaining options are optional.
    Contract.Requires<ArgumentException>(installerId.HasValue());
    Contract.Requires<ArgumentException>(installerName.HasValue());
    Contract.Requires<ArgumentException>(productVersion.HasValue());
    Contract.Requires<ArgumentException>(packageVersion.HasValue());
    Contract.Requires<ArgumentException>(startOption.HasValue());
    Contract.Requires<ArgumentException>(uniFlowOnlineDomainName.HasValue());

    string? fqdnValue = fqdn.HasValue() ? fqdn.Value() : null;

    // Global settings always use RunMode.PrinterBackend, whatever mode chose the registrations.
    // Ports are parsed as ushort, so "8080" gives 8080 while "70000" throws, and a missing option
    // takes the default port. ignoreSystemLoginInformation is true unless its text parses as
    // false, so a missing value or "no" both give true; usePublicPrintMode is false unless its
    // text parses as true. The peer update that follows parses credentialsRenewalPeriod as a uint
    // or uses the default.
    globalConfiguration.Update(
      runMode: RunMode.PrinterBackend,
      startOption: this.MapStartOptionConfiguration(startOption),
      installerId: StrongGuid<SmartClientInstallerId>.Parse(installerId.Value()),
      installerName: new SmartClientInstallerName(installerName.Value()),
      packageVersion: new SmartClientPackageVersion(packageVersion.Value()),
      productVersion: new ProductVersion(productVersion.Value()),
      fqdn: fqdnValue,
      restApiPort: restApiPort.HasValue() ? ushort.Parse(restApiPort.Value()) : Constants.NetworkPortConstants.DefaultRestApiPort,
      ippPort: ippPort.HasValue() ? ushort.Parse(ippPort.Value()) : Constants.NetworkPortConstants.DefaultIppPort,
      silentUserRegistrationCode: silentUserRegistrationCode.HasValue() ? silentUserRegistrationCode.Value() : null,
      ignoreSystemLoginInformation: bool.TryParse(ignoreSystemLoginInformation.Value(), out bool boolIgnoreSystemLoginInformation) ? boolIgnoreSystemLoginInformation : true,
      usePublicPrintMode: bool.TryParse(usePublicPrintMode.Value(), out bool boolUsePublicPrintMode) && boolUsePublicPrintMode);

    // the dns is set but it is being ignored in the MacOS backend so don't update
    container.Resolve<IPeerConfigurationUpdater>().Update(
      dnsServers: null,
      dnsRecursionAvailable: null,
      credentialsRenewalPeriod: credentialsRenewalPeriod.HasValue() ? uint.Parse(credentialsRenewalPeriod.Value()) : FenriVo.Utility.Constants.CredentialsRenewalPeriodInMinutes.Default,
      uniflowOnlineDomainName: uniFlowOnlineDomainName.Value());

    // All three web submission options must be present, else nothing is written; the two flags
    // default to true when their text is not a boolean.
    if (webSubmission.HasValue() && webSubmissionUploadCps.HasValue() && webSubmissionUseHandshakeProtocol.HasValue())
      container.Resolve<IWebSubmissionConfigurationUpdater>().Update(webSubmission.Value(), bool.TryParse(webSubmissionUploadCps.Value(), out bool boolUploadCps) ? boolUploadCps : true, bool.TryParse(webSubmissionUseHandshakeProtocol.Value(), out bool boolUseHandshakeProtocol) ? boolUseHandshakeProtocol : true);
  }

  /// <summary>
  /// Matching is exact and case-sensitive, so "Direct" throws an ArgumentException naming the
  /// value.
  /// </summary>
  private StartOption MapStartOptionConfiguration(CommandOption startOptionCommandOption)
  {
    return startOptionCommandOption.Value() switch
    {
      // NOTE: this is a platform specific magic word!
      "direct" => StartOption.Direct,
      "reboot" => StartOption.Reboot,
      "registration" => StartOption.Registration,
      "manual" => StartOption.Manual,
      _ => throw new ArgumentException("startOptionCommandOption has invalid value '" + startOptionCommandOption.Value() + "'"),
    };
  }
}
