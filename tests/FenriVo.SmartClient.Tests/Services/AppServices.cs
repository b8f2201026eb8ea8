/*
 * Builds a dependency container wired the way the app wires its services, and starts a
 * CloudStandIn server for service-level tests to sign in against. Container writes two small files
 * into the caller's folder, registers in-memory settings objects, then runs the app's Register*
 * extension chain with one shared run mode. ConnectedAsync resolves the authorization service from
 * such a container and completes sign-in through CloudStandIn. StandIn waits until port 443 is
 * free, passes its options to CloudStandIn as CLOUDSERVER_ environment variables that exist only
 * while its constructor runs, and owns a temporary data folder that it deletes on disposal.
 */
using System.Collections.Immutable;
using System.Net.NetworkInformation;
using FenriVo.SmartClient.Shared.Infrastructure;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Localization;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClient.Tests.Connect;
using NLog;
using Unity;
using Xunit;
using Settings = FenriVo.SmartClient.Tests.Services.ServicesTests.Settings;

namespace FenriVo.SmartClient.Tests.Services;

/// <summary>
/// The app's services as AppDelegate.RegisterTypes joins them, the configuration kept in memory
/// instead of the app's files (global.conf and peer.conf written into the given folder).
/// </summary>
internal static class AppServices
{
  /// <summary>
  /// The same mode feeds the global configuration's RunMode and every Register* call, so changing
  /// it here keeps configuration and registered logic in agreement.
  /// </summary>
  private const RunMode Mode = RunMode.SmartClientWithIppForUniflowOnline;

  /// <summary>
  /// Each call builds a new container and rewrites both files, so containers from separate calls
  /// share nothing but the folder.
  /// </summary>
  public static IUnityContainer Container(DirectoryInfo folder, IDialogs dialogs, string logLine)
  {
    // One helper builds both paths, so the files written below are exactly the ones handed to
    // ISystemConfiguration.
    FileInfo Conf(string name) => new(Path.Combine(folder.FullName, name));
    // The files are written before registration so the paths given to ISystemConfiguration name
    // files that exist; the setting values themselves come from the Settings.Of objects.
    File.WriteAllText(Conf("global.conf").FullName, "global");
    File.WriteAllText(Conf("peer.conf").FullName, "peer");
    // Logging gets NLog's null logger, which discards everything, and logLine as its single
    // diagnostic message.
    return new UnityContainer()
      .RegisterInfrastructure(Settings.Of<ILogging>(new { Logger = LogManager.CreateNullLogger(), DiagnosticLogMessages = new[] { logLine } }))
      .RegisterInstance(Settings.Of<ISystemConfiguration>(new { GlobalConfigurationPath = Conf("global.conf"), PeerConfigurationPath = Conf("peer.conf") }))
      .RegisterInstance(Settings.Of<IGlobalConfiguration>(new { ProductVersion = new ProductVersion("1.0.0"), InstallerName = new SmartClientInstallerName("SmartClientForMac"), PackageVersion = new SmartClientPackageVersion("1.0.0.1"), RunMode = Mode, FQDN = "localhost" }))
      .RegisterInstance(Settings.Of<IPeerConfiguration>(new { AuthorizationKeyLength = 2048u, ManualAuthorization = true, CredentialsRenewalPeriod = 30u, CredentialsRenewalTime = DateTime.UtcNow.AddDays(30), UniFlowOnlineDomainName = "localhost" }))
      .RegisterInstance(Settings.Of<IRegistrationConfiguration>(new { ManagementServer = "localhost" }))
      .RegisterInstance(Settings.Of<IAuthorizationConfiguration>())
      .RegisterInstance(Settings.Of<ILocalPeerConfiguration>())
      .RegisterInstance(Settings.Of<IDiagnosticsConfiguration>())
      .RegisterInstance(Settings.Of<IUniversalOutputQueueIppConfiguration>())
      .RegisterInstance(Settings.Of<IEmergencyModeConfiguration>(new { Printers = ImmutableList<IPdfMailboxPrinter>.Empty }))
      // What the app's LocalizationProvider (internal to the app) answers.
      .RegisterInstance(Settings.Of<ILocalizationProvider>(new { Languages = SmartClientMac.Helpers.Localization.GetIsoLanguageTags() }))
      .RegisterInstance(ConnectTests.Nothing.Of<IProxyCredentialProvider>())
      .RegisterInstance<IDialogs>(dialogs)
      .RegisterCommonConfigurationData(Mode)
      .RegisterRemoteData(Mode)
      .RegisterLogic(Mode)
      .RegisterViewModel();
  }

  /// <summary>Signs in at the stand-in and obtains the token, as the connect window does.</summary>
  public static async Task<IUnityContainer> ConnectedAsync(IUnityContainer container)
  {
    // GetAuthorizationRetrievalInformation supplies the URL and secret for SignInAsync, and its
    // result is passed to ProcessRetrievedAuthorizationDataAsync; either assert fails the test
    // when processing returns false or no access token follows.
    var authorization = container.Resolve<IPeerAuthorizationService>();
    var login = authorization.GetAuthorizationRetrievalInformation();
    var data = await CloudStandIn.SignInAsync(login.AuthorizationUrl.Value, login.Secret.Value, "alice");
    Assert.True(await authorization.ProcessRetrievedAuthorizationDataAsync(data, CancellationToken.None));
    Assert.NotEmpty(await authorization.GetAccessTokenAsync(CancellationToken.None));
    // The same container comes back, so a call can wrap Container directly.
    return container;
  }
}

/// <summary>
/// A cloud stand-in of the test's own, started through CloudStandIn with the given options as
/// the CLOUDSERVER_ environment variables the stand-in reads, once an earlier one left port 443.
/// </summary>
internal sealed class StandIn : IDisposable
{
  /// <summary>
  /// Created once in the constructor and disposed in Dispose.
  /// </summary>
  private readonly CloudStandIn cloud;

  public StandIn(params string[] options)
  {
    // The check runs at once, then every 200 ms; the assert inside fails the test once 30 seconds
    // pass with a listener still on 443.
    for (var waited = System.Diagnostics.Stopwatch.StartNew(); IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(endpoint => endpoint.Port == 443); Thread.Sleep(200))
    {
      Assert.True(waited.Elapsed < TimeSpan.FromSeconds(30), "Port 443 stays taken: these tests start a cloud stand-in of their own.");
    }
    // Every option must hold an '='; splitting at the first one only lets the value contain more,
    // so "mode=a=b" sets CLOUDSERVER_mode to "a=b". Data already exists here because property
    // initializers run before the constructor body.
    var variables = options.Append("data=" + this.Data.FullName).Select(option => option.Split('=', 2)).ToList();
    variables.ForEach(variable => Environment.SetEnvironmentVariable("CLOUDSERVER_" + variable[0], variable[1]));
    try
    {
      this.cloud = new CloudStandIn();
    }
    finally
    {
      // Cleared in finally, whether construction succeeds or throws, so the variables don't reach
      // later servers or other tests in the process; CloudStandIn must read them while it is being
      // constructed.
      variables.ForEach(variable => Environment.SetEnvironmentVariable("CLOUDSERVER_" + variable[0], null));
    }
  }

  /// <summary>
  /// Each instance gets its own uniquely named temporary folder.
  /// </summary>
  public DirectoryInfo Data { get; } = Directory.CreateTempSubdirectory("cloudserver-services-");

  public void Dispose()
  {
    // The server is disposed before its data folder is deleted.
    this.cloud.Dispose();
    this.Data.Delete(recursive: true);
  }
}
