/*
 * Drives the connect flow through the view model and services resolved from a Unity container,
 * against the CloudStandIn fixture. The container holds in-memory configuration classes, so
 * whatever the authorization and registration services store can be read straight from the
 * authorization and registration fields. The sign-in helper returns the authorization data a
 * browser would hand back. The view model's command exchanges that data for tokens, and the
 * registration loop then registers the peer. The negative tests check that a mismatched state or
 * an unknown code leaves neither a token nor a client id.
 */
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.Peer.Internal;
using FenriVo.SmartClient.Shared.ViewModel;
using NLog;
using Unity;
using Xunit;

namespace FenriVo.SmartClient.Tests.Connect;

// The connect job as the app joins it (the registrations of AppDelegate.RegisterTypes, with the
// configuration kept in memory instead of the app's files) against the cloud stand-in.
public sealed class ConnectTests : IClassFixture<CloudStandIn>, IDisposable
{
  private const RunMode Mode = RunMode.SmartClientWithIppForUniflowOnline;

  /// <summary>
  /// Kept as fields as well as registered in the container, so tests can check what the services
  /// stored through the Update methods.
  /// </summary>
  private readonly AuthorizationConfiguration authorization = new();
  private readonly RegistrationConfiguration registration = new();
  /// <summary>
  /// xUnit creates a new instance for every test, so each test gets its own container and tokens
  /// never carry over from one test to another.
  /// </summary>
  private readonly IUnityContainer container;

  public ConnectTests(CloudStandIn cloud)
  {
    // All configuration comes from the in-memory classes below, so the app's configuration files
    // are never read or written here.
    this.container = new UnityContainer()
      .RegisterInstance<ILogger>(LogManager.CreateNullLogger())
      .RegisterInstance<IAuthorizationConfiguration>(this.authorization)
      .RegisterInstance<IRegistrationConfiguration>(this.registration)
      .RegisterInstance<IPeerConfiguration>(new PeerConfiguration())
      .RegisterInstance<IGlobalConfiguration>(new GlobalConfiguration())
      .RegisterInstance(Nothing.Of<IProxyCredentialProvider>())
      .RegisterInstance(Nothing.Of<IDialogs>())
      .RegisterRemoteData(Mode)
      .RegisterLogic(Mode)
      .RegisterViewModel();
  }

  public void Dispose() => this.container.Dispose();

  [Fact]
  public async Task Connect_SignedInData_ObtainsTokenAndRegistersPeer()
  {
    var viewModel = this.container.Resolve<IConnectUfoDialogViewModel>();
    var login = viewModel.AuthorizationRetrievalInformation;
    // GetLeftPart(UriPartial.Path) drops the query, so only scheme, host and path are compared.
    Assert.Equal("https://localhost/publicapi/v1/nativeclientlogin", login.AuthorizationUrl.Value.GetLeftPart(UriPartial.Path));
    // Signs in as alice with the login URL and secret. The returned string is what the connect
    // window would place in AuthorizationData.
    viewModel.AuthorizationData = await CloudStandIn.SignInAsync(login.AuthorizationUrl.Value, login.Secret.Value, "alice");

    Assert.Equal(AuthorizeCommandStatus.Success, await AuthorizeAsync(viewModel));
    var service = this.container.Resolve<IPeerAuthorizationService>();
    Assert.True(service.HasAccessToken);
    // The token the service hands out must be the same one it stored through UpdateTokens.
    Assert.Equal(this.authorization.AccessToken, await service.GetAccessTokenAsync(CancellationToken.None));
    Assert.NotNull(await service.FindUserIdAsync(CancellationToken.None));

    // The registration loop's peers request is the first authenticated call.
    var peers = this.container.Resolve<IPeerRegistrationService>();
    var registered = new TaskCompletionSource<bool>();
    // Whichever event fires first decides the result, because TrySetResult ignores any later call.
    peers.RegistrationCompleted += (_, _) => registered.TrySetResult(true);
    peers.RegistrationFailed += (_, _) => registered.TrySetResult(false);
    using var stop = new CancellationTokenSource();
    var loop = peers.StartRegistrationLoopAsync(stop.Token);
    // WaitAsync limits the wait to 30 seconds, so a loop that never reports back fails with a
    // TimeoutException instead of hanging.
    Assert.True(await registered.Task.WaitAsync(TimeSpan.FromSeconds(30)));
    // Cancelling the loop and then awaiting it makes sure it has stopped before the test ends.
    await stop.CancelAsync();
    await loop;

    Assert.NotEqual(Guid.Empty, this.registration.PeerId);
    // The registration stored through UpdatePeerRegistration must have a non-empty peer id and a
    // tenant serial that begins with TE.
    Assert.StartsWith("TE", this.registration.TenantSerial);
  }

  [Fact]
  public async Task Connect_WrongState_IsRefusedBeforeTheCodeIsSpent()
  {
    var service = this.container.Resolve<IPeerAuthorizationService>();
    var login = service.GetAuthorizationRetrievalInformation();
    var data = await CloudStandIn.SignInAsync(login.AuthorizationUrl.Value, login.Secret.Value, "alice");
    // Replaces the escaped secret in the state parameter and leaves the code as it is. For
    // example, state=<escaped secret> becomes state=other.
    var wrongState = data.Replace("state=" + Uri.EscapeDataString(login.Secret.Value), "state=other");

    // The service must refuse, leaving no token and no peer credentials, as the null ClientId
    // shows.
    Assert.False(await service.ProcessRetrievedAuthorizationDataAsync(wrongState, CancellationToken.None));
    Assert.False(service.HasAccessToken);
    Assert.Null(this.authorization.ClientId);
    // Refused by the client: the stand-in still takes the code with the right state.
    Assert.True(await service.ProcessRetrievedAuthorizationDataAsync(data, CancellationToken.None));
  }

  [Fact]
  public async Task Connect_CodeUnknownToTheServer_EndsInFailure()
  {
    var viewModel = this.container.Resolve<IConnectUfoDialogViewModel>();
    // The state is correct, so the request does reach the server, but the server does not know
    // this code.
    viewModel.AuthorizationData = "code=unknown&state=" + viewModel.AuthorizationRetrievalInformation.Secret.Value;

    Assert.Equal(AuthorizeCommandStatus.Failure, await AuthorizeAsync(viewModel));
    Assert.False(this.container.Resolve<IPeerAuthorizationService>().HasAccessToken);
    Assert.Null(this.authorization.ClientId);
  }

  /// <summary>
  /// Runs the command as the connect window does and waits for its outcome.
  /// </summary>
  private static async Task<AuthorizeCommandStatus> AuthorizeAsync(IConnectUfoDialogViewModel viewModel)
  {
    var outcome = new TaskCompletionSource<AuthorizeCommandStatus>();
    // Subscribed before Execute so that a status set during Execute is not missed. Intermediate
    // statuses are ignored; only Success or Failure completes the task.
    viewModel.AuthorizeCommandStatus.ValueChanged += (_, e) =>
    {
      if (e.NewValue is AuthorizeCommandStatus.Success or AuthorizeCommandStatus.Failure)
      {
        outcome.TrySetResult(e.NewValue);
      }
    };
    viewModel.AuthorizeCommand.Execute();
    return await outcome.Task.WaitAsync(TimeSpan.FromSeconds(30));
  }

  /// <summary>
  /// Each Update method replaces its group of properties together through a tuple assignment, so
  /// the tests read exactly what the services passed in.
  /// </summary>
  private sealed class AuthorizationConfiguration : IAuthorizationConfiguration
  {
    public event EventHandler ConfigurationChanged;

    public RSAParameters KeyPair { get; private set; }
    public string AccessToken { get; private set; }
    public DateTime AccessTokenExpiration { get; private set; }
    public string RefreshToken { get; private set; }
    public string ClientId { get; private set; }
    public string ClientSecret { get; private set; }
    public DateTime CredentialsExpiration { get; private set; }
    public Uri TokenUri { get; private set; }
    public Uri RedirectUri { get; private set; }
    public Guid? UserId { get; private set; }
    public string Scope { get; private set; }

    public void UpdateTokens(PeerAuthorizationInfo info)
      => (this.AccessToken, this.RefreshToken, this.AccessTokenExpiration) = (info.AccessToken, info.RefreshToken, info.AccessTokenExpiration);

    public void UpdatePeerCredentials(PeerCredentialsInfo info)
      => (this.ClientId, this.ClientSecret, this.CredentialsExpiration, this.Scope, this.TokenUri, this.RedirectUri, this.UserId)
        = (info.ClientID, info.ClientSecret, info.CredentialsExpiration, info.Scope, info.TokenUri, info.RedirectUri, info.UserId);

    public void UpdateRsaParameters(RSAParameters rsaParameters) => this.KeyPair = rsaParameters;
  }

  private sealed class RegistrationConfiguration : IRegistrationConfiguration
  {
    public string ManagementServer => "localhost";
    public Guid PeerId { get; private set; }
    public bool ShowLocationPopup { get; private set; }
    public PeerLocation Location { get; private set; } = PeerLocation.WithoutLocationId();
    public string LocationName { get; private set; }
    public string TenantSerial { get; private set; }

    public void UpdatePeerRegistration(Guid peerId, PeerLocation location, string locationName, bool showLocationPopup, string tenantSerial)
      => (this.PeerId, this.Location, this.LocationName, this.ShowLocationPopup, this.TenantSerial) = (peerId, location, locationName, showLocationPopup, tenantSerial);
  }

  private sealed class PeerConfiguration : IPeerConfiguration
  {
    public uint AuthorizationKeyLength => 2048;
    public bool ManualAuthorization => true;
    public uint CredentialsRenewalPeriod => 30;
    /// <summary>
    /// Computed on every read as 30 days after the current UTC time.
    /// </summary>
    public DateTime CredentialsRenewalTime => DateTime.UtcNow.AddDays(this.CredentialsRenewalPeriod);
    public string UniFlowOnlineDomainName => "localhost";
  }

  private sealed class GlobalConfiguration : IGlobalConfiguration
  {
    /// <summary>
    /// Each instance gets a fresh system id and a fresh installer id.
    /// </summary>
    public SystemUniqueId SystemId { get; } = new(Guid.NewGuid());
    public SmartClientInstallerId InstallerId { get; } = new(Guid.NewGuid());
    public SmartClientInstallerName InstallerName { get; } = new("SmartClientForMac");
    public SmartClientPackageVersion PackageVersion { get; } = new("1.0.0.1");
    public ProductVersion ProductVersion { get; } = new("1.0.0");
    public RunMode RunMode => Mode;
    public StartOption StartOption => StartOption.Direct;
    public string FQDN => "localhost";
    public ushort RestApiPort => 9443;
    public ushort IppPort => 631;
    public bool EnableTls10 => false;
    public bool EnableTls11 => false;
    public bool EnableTls12 => true;
    public X509Certificate2 Certificate => null;
    public ILoggingConfiguration Logging => null;
    public string SilentUserRegistrationCode => null;
    public bool IgnoreSystemLoginInformation => false;
    public bool UsePublicPrintMode => false;
  }

  // Does nothing: the dialogs (not opened here), the proxy credentials (none for localhost).
  public class Nothing : DispatchProxy
  {
    /// <summary>
    /// Creates a proxy of T that routes every call to Invoke below.
    /// </summary>
    public static T Of<T>() => DispatchProxy.Create<T, Nothing>();

    /// <summary>
    /// Methods that return a value type get its default, such as false, 0 or a default struct; void
    /// and reference-type returns get null. For example, ShowConfirmQuitDialog would return false.
    /// </summary>
    protected override object Invoke(MethodInfo targetMethod, object[] args)
      => targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
  }
}
