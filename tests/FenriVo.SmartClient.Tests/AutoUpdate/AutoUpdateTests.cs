using System.Formats.Tar;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Models;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.AutoUpdate;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.Peer.Internal;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClient.Tests.Connect;
using FenriVo.SmartClient.Tests.Helpers;
using FenriVo.SmartClient.Tests.Services;
using FenriVo.SmartClient.Tests.Submission;
using FenriVo.SmartClient.UpdaterDaemon;
using Unity;
using Xunit;
using DaemonConstants = FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Constants;
using Settings = FenriVo.SmartClient.Tests.Services.ServicesTests.Settings;

namespace FenriVo.SmartClient.Tests.AutoUpdate;

// Auto update as the app joins it: AutoUpdateService from the registrations of
// AppDelegate.RegisterTypes, signed in and registered at a cloud stand-in that offers an image (a
// tar archive holding SmartClientMac/SmartClientForMac.pkg), and the updater daemon's own receiver
// on its socket. The image is downloaded to $HOME/.smartclient, HOME being a folder of the test;
// the open and diskutil stand-ins mount it at /Volumes/SmartClientMac. In the collection that runs
// alone: port 443, the daemon's socket, /Volumes and HOME belong to the whole process.
[Collection(nameof(SubmissionTests))]
public sealed class AutoUpdateTests : IDisposable
{
  private const string Volume = "/Volumes/SmartClientMac";
  private static readonly byte[] Package = "package 1.0.0.2"u8.ToArray();

  private readonly DirectoryInfo folder = Directory.CreateTempSubdirectory("autoupdate-test-");
  private readonly string home = Environment.GetEnvironmentVariable("HOME");
  private readonly IAutoUpdateConfiguration autoUpdate = Settings.Of<IAutoUpdateConfiguration>();
  private readonly List<AutoUpdateStatusChangedEventArgs> statuses = [];
  private IUnityContainer container;

  public AutoUpdateTests()
  {
    var image = Directory.CreateDirectory(Path.Combine(this.folder.FullName, "image", "SmartClientMac"));
    File.WriteAllBytes(Path.Combine(image.FullName, "SmartClientForMac.pkg"), Package);
    TarFile.CreateFromDirectory(image.FullName, this.Image, includeBaseDirectory: true);
    // The app's configuration folder, which the app creates before the service runs.
    this.Download.Directory.Create();
    Environment.SetEnvironmentVariable("HOME", this.folder.FullName);
  }

  private string Image => Path.Combine(this.folder.FullName, "update.iso");

  private FileInfo Download => new(Path.Combine(this.folder.FullName, ".smartclient", "AutoUpdatePackage.iso"));

  public void Dispose()
  {
    this.container?.Dispose();
    Environment.SetEnvironmentVariable("HOME", this.home);
    this.folder.Delete(recursive: true);
  }

  /// <summary>
  /// The check offers the cloud's package when it is newer than the configured 1.0.0.1 and
  /// downloads it; the cloud's delay makes it a silent update, which the user may put off until the
  /// next start.
  /// </summary>
  [Theory]
  [InlineData(null, null)]
  [InlineData("1.0.0.1", null)]
  [InlineData("1.0.0.2", null)]
  [InlineData("1.0.0.2", 3)]
  public async Task VersionCheck_DecidesUpdateAndSilence(string offered, int? silentAfterMinutes)
  {
    using var cloud = new StandIn(Options(offered, silentAfterMinutes));
    var service = await this.CheckedAsync();

    var status = Assert.Single(this.statuses);
    if (offered != "1.0.0.2")
    {
      Assert.Null(status.NewVersion);
      Assert.False(service.IsUpdateAvailable);
      Assert.False(this.Download.Exists);
      return;
    }

    Assert.Equal("1.0.0.2", status.NewVersion.Value);
    Assert.Equal(silentAfterMinutes is null ? null : TimeSpan.FromMinutes(silentAfterMinutes.Value), status.SilentUpdateDelay);
    Assert.True(service.IsUpdateAvailable);
    Assert.Equal(File.ReadAllBytes(this.Image), File.ReadAllBytes(this.Download.FullName));
    if (silentAfterMinutes is not null)
    {
      // The silent notification's delay action.
      await service.DelayInstallAsync();
      Assert.True(this.autoUpdate.LaunchUpdateOnStart);
    }
  }

  /// <summary>
  /// Installing mounts the image and asks the daemon for an unattended update with the package's
  /// hash, which the daemon (checking the mounted package) accepts: the update has started.
  /// </summary>
  [Fact]
  public async Task Install_DaemonAcceptsTheMountedPackage_StartsTheUnattendedUpdate()
  {
    using var cloud = new StandIn(Options("1.0.0.2", null));
    var service = await this.CheckedAsync();
    var started = new List<AutoUpdateStartedEventArgs>();
    service.AutoUpdateStarted += (_, e) => started.Add(e);
    this.autoUpdate.Update(true);
    await using var daemon = new HelperProgram(DaemonConstants.LogSource, DaemonConstants.SocketPath, (logger, token) => new MessageReceiver(logger, token).ListenAsync());
    try
    {
      // Another hash is refused; the answer also tells the daemon listens.
      Assert.Equal(Status.Failure, (await daemon.SendAsync(new UnattendedUpdateParameters(false, "other="))).Status);

      Assert.True(await service.TryInstallUpdateAsync());

      Assert.True(Assert.Single(started).IsSilentUpdate);
      Assert.Equal(Package, File.ReadAllBytes(Path.Combine(Volume, "SmartClientForMac.pkg")));
      Assert.False(this.autoUpdate.LaunchUpdateOnStart);
    }
    finally
    {
      // Ending the daemon cancels the install it would start 30 s later.
      if (Directory.Exists(Volume))
      {
        Directory.Delete(Volume, recursive: true);
      }
    }
  }

  /// <summary>
  /// An image changed since the download no longer has the cloud's hash: installing deletes it
  /// instead of mounting it, and nothing is started.
  /// </summary>
  [Fact]
  public async Task Install_ImageChangedSinceTheDownload_IsDeletedAndNotStarted()
  {
    using var cloud = new StandIn(Options("1.0.0.2", null));
    var service = await this.CheckedAsync();
    var started = false;
    service.AutoUpdateStarted += (_, _) => started = true;
    File.AppendAllText(this.Download.FullName, "changed");

    Assert.False(await service.TryInstallUpdateAsync());

    Assert.False(started);
    Assert.False(this.Download.Exists);
    Assert.False(Directory.Exists(Volume));
    Assert.Null(this.statuses.Last().NewVersion);
  }

  /// <summary>The stand-in's options: the image offered as the given version, silent after the minutes.</summary>
  private string[] Options(string offered, int? silentAfterMinutes) => (offered, silentAfterMinutes) switch
  {
    (null, _) => [],
    (_, null) => [$"update={this.Image}", $"updateVersion={offered}"],
    _ => [$"update={this.Image}", $"updateVersion={offered}", $"updateSilentlyAfter={silentAfterMinutes}"],
  };

  /// <summary>
  /// Connected and registered as the app is before its update check, then the check's first
  /// status.
  /// </summary>
  private async Task<IAutoUpdateService> CheckedAsync()
  {
    this.container = AppServices.Container(this.folder, ConnectTests.Nothing.Of<IDialogs>(), "log")
      .RegisterInstance(Settings.Of<IGlobalConfiguration>(new
      {
        InstallerId = new SmartClientInstallerId(Guid.Parse("3f2504e0-4f89-11d3-9a0c-0305e82c3301")),
        InstallerName = new SmartClientInstallerName("SmartClientForMac"),
        ProductVersion = new ProductVersion("1.0.0"),
        PackageVersion = new SmartClientPackageVersion("1.0.0.1"),
        RunMode = RunMode.SmartClientWithIppForUniflowOnline,
        FQDN = "localhost",
      }))
      .RegisterInstance(Settings.Of<IRegistrationConfiguration>(new { ManagementServer = "localhost", Location = PeerLocation.WithoutLocationId() }))
      .RegisterInstance(Settings.Of<ILocalPeerConfiguration>(new { AutoUpdate = this.autoUpdate }));
    await AppServices.ConnectedAsync(this.container);

    var peers = this.container.Resolve<IPeerRegistrationService>();
    var registered = new TaskCompletionSource();
    peers.RegistrationCompleted += (_, _) => registered.TrySetResult();
    using var stop = new CancellationTokenSource();
    var loop = peers.StartRegistrationLoopAsync(stop.Token);
    await registered.Task.WaitAsync(TimeSpan.FromSeconds(30));
    await stop.CancelAsync();
    await loop;

    var service = this.container.Resolve<IAutoUpdateService>();
    var checkedOnce = new TaskCompletionSource();
    service.AutoUpdateStatusChanged += (_, e) =>
    {
      this.statuses.Add(e);
      checkedOnce.TrySetResult();
    };
    service.StartCheckForUpdate();
    await checkedOnce.Task.WaitAsync(TimeSpan.FromSeconds(30));
    return service;
  }
}
