using System.Reflection;
using System.Runtime.CompilerServices;
using AppKit;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClientMac;
using FenriVo.SmartClientMac.Helpers;
using FenriVo.SmartClientMac.Logic.Configuration;
using NLog;
using Unity;
using Xunit;

namespace FenriVo.SmartClient.Tests.App;

// The app's configuration folders are fixed (/etc/smartclient, ~/.smartclient): every test starts
// without the files below and puts back what was there. One class, so its tests never overlap.
public sealed class AppConfigurationTests : IDisposable
{
  private const string InstallerId = "3f2504e0-4f89-11d3-9a0c-0305e82c3301";

  private static readonly string LocalFolder =
    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".smartclient");

  /// <summary>
  /// Twelve paths: three names under /etc/smartclient and three under LocalFolder, each with .conf
  /// and .temp, for example /etc/smartclient/global.conf and /etc/smartclient/global.temp.
  /// </summary>
  private static readonly string[] Files =
    new[] { "global", "peer", "websubmission" }.Select(name => Path.Combine("/etc/smartclient", name))
      .Concat(new[] { "local.peer", "emergencymode", "universaloutputqueueipp" }.Select(name => Path.Combine(LocalFolder, name)))
      .SelectMany(path => new[] { path + ".conf", path + ".temp" }).ToArray();

  /// <summary>
  /// Keyed by full path, holding the bytes of each file that existed before the test; Dispose uses
  /// its presence to choose between restoring and deleting.
  /// </summary>
  private readonly Dictionary<string, byte[]> backup = new();

  public AppConfigurationTests()
  {
    foreach (var file in Files.Where(File.Exists))
    {
      this.backup[file] = File.ReadAllBytes(file);
      File.Delete(file);
    }
  }

  public void Dispose()
  {
    foreach (var file in Files)
    {
      // A path without a backup did not exist before the test, so whatever the test wrote there is
      // removed; File.Delete does not throw when the file is absent.
      if (this.backup.TryGetValue(file, out var bytes))
        File.WriteAllBytes(file, bytes);
      else
        File.Delete(file);
    }
  }

  [Fact]
  public void Writer_WritesGlobalAndPeerConfigurationFromTheOptions()
  {
    Assert.Equal(0, Install("registration"));

    // The written values are checked through the container's configuration registrations rather
    // than by parsing the files directly.
    var container = new UnityContainer().RegisterConfigurationDataForRunModeDetermination().RegisterConfigurationDataForStartOptionDetermination();
    var global = container.Resolve<IGlobalConfiguration>();
    Assert.Equal(RunMode.SmartClientWithIppForUniflowOnline, global.RunMode);
    Assert.Equal(StartOption.Registration, global.StartOption);
    Assert.Equal(Guid.Parse(InstallerId), global.InstallerId.Value);
    Assert.Equal("1.0.0.1", global.PackageVersion.Value);
    Assert.True(global.Certificate.HasPrivateKey);
    Assert.Equal("CN=localhost", global.Certificate.Subject);
    Assert.Equal("localhost", container.Resolve<IPeerConfiguration>().UniFlowOnlineDomainName);
  }

  [Fact]
  public void Writer_InTheWebSubmissionRunMode_WritesTheGlobalAndWebSubmissionConfiguration()
  {
    Assert.Equal(0, Install("direct"));
    // Only the run-mode value is swapped, leaving the other options of Options("direct")
    // unchanged; three web-submission option pairs are appended.
    var args = Options("direct").Select(arg => arg == "SmartClientWithIppForUniflowOnline" ? "IppServerForUniflowServer" : arg)
      .Concat(["--websubmission", "https://localhost/ws", "--websubmissionuploadcps", "true", "--websubmissionusehandshakeprotocol", "false"]).ToArray();

    Assert.Equal(0, CommandLineOptions.ExecuteCommandLineApplication(args));

    Assert.Contains("\"RunMode\":\"IppServerForUniflowServer\"", File.ReadAllText("/etc/smartclient/global.conf"));
    // An exact match, so the property order Url, UploadCps, UseHandshakeProtocol and the
    // unindented JSON are both part of what is checked.
    Assert.Equal("""{"Url":"https://localhost/ws","UploadCps":true,"UseHandshakeProtocol":false}""", File.ReadAllText("/etc/smartclient/websubmission.conf"));
  }

  [Fact]
  public void Writer_WithoutInstallerId_Returns1AndWritesNothing()
  {
    // Removes both the option name and its value, so the remaining options stay in name-value
    // pairs.
    var args = Options("direct").Where(arg => arg != "--installerid" && arg != InstallerId).ToArray();

    // Exit code 1 with neither global.conf nor peer.conf present shows that the missing installer
    // id is rejected before anything is written.
    Assert.Equal(1, CommandLineOptions.ExecuteCommandLineApplication(args));

    Assert.False(File.Exists("/etc/smartclient/global.conf"));
    Assert.False(File.Exists("/etc/smartclient/peer.conf"));
  }

  /// <summary>
  /// For example, manual starts only when not auto-launched, direct starts when auto-launched, and
  /// registration starts when auto-launched only once local.peer.conf holds a registration.
  /// </summary>
  [Theory]
  [InlineData("manual", true, false, false)]
  [InlineData("manual", false, false, true)]
  [InlineData("direct", true, false, true)]
  [InlineData("registration", true, false, false)]
  [InlineData("registration", true, true, true)]
  public void AutoLaunch_StartsOnlyWhereTheStartOptionSays(string startOption, bool autoLaunched, bool registered, bool starts)
  {
    Assert.Equal(0, Install(startOption));
    if (registered)
    {
      Directory.CreateDirectory(LocalFolder);
      // A minimal local.peer.conf holding only Registration.PeerId; the doubled braces in the
      // interpolated string produce literal braces.
      File.WriteAllText(Path.Combine(LocalFolder, "local.peer.conf"), $"{{\"Registration\":{{\"PeerId\":\"{Guid.NewGuid()}\"}}}}");
    }

    // The method is private and static, so it is reached by reflection; its boxed (RunMode, bool)
    // result is cast back, and its one argument says whether the app was auto-launched.
    var decide = typeof(MainClass).GetMethod("DetermineRunModeAndStartBehavior", BindingFlags.NonPublic | BindingFlags.Static)!;
    var (runMode, start) = ((RunMode, bool))decide.Invoke(null, new object[] { autoLaunched })!;

    Assert.Equal(RunMode.SmartClientWithIppForUniflowOnline, runMode);
    Assert.Equal(starts, start);
  }

  /// <summary>
  /// Invalid JSON and a deleted file both lead to one alert naming global.conf and one termination
  /// request; an empty string leaves the valid file from Install in place, so nothing happens.
  /// </summary>
  [Theory]
  [InlineData("{ not json", true)]
  [InlineData(null, true)]
  [InlineData("", false)]
  public void UnreadableGlobalConfiguration_ShowsTheAlertAndTerminates(string globalConf, bool stops)
  {
    Assert.Equal(0, Install("direct"));
    if (globalConf == null)
      File.Delete("/etc/smartclient/global.conf");
    else if (globalConf.Length > 0)
      File.WriteAllText("/etc/smartclient/global.conf", globalConf);

    var application = new RecordingApplicationDelegate();
    NSApplication.SharedApplication.Delegate = application;
    var dialogs = new RecordingDialogs();
    var container = new UnityContainer().RegisterConfigurationData(RunMode.SmartClientWithIppForUniflowOnline);
    // No constructor runs, so only the validation method acts, using the container, dialogs and
    // logger passed to it.
    var appDelegate = (AppDelegate)RuntimeHelpers.GetUninitializedObject(typeof(AppDelegate));

    typeof(AppDelegate).GetMethod("ValidateConfigurationFileReadability", BindingFlags.NonPublic | BindingFlags.Instance)!
      .Invoke(appDelegate, new object[] { container, dialogs, LogManager.CreateNullLogger() });

    Assert.Empty(dialogs.Infos);
    // The count comes from RecordingApplicationDelegate, which is set as the shared application's
    // delegate above.
    Assert.Equal(stops ? 1 : 0, application.TerminationsAsked);
    if (stops)
    {
      var alert = Assert.Single(dialogs.Alerts);
      Assert.Equal(FenriVo.SmartClient.Shared.Resources.StartupFailed.Title, alert.Title);
      Assert.Contains("global.conf", alert.Message);
    }
    else
    {
      Assert.Empty(dialogs.Alerts);
    }
  }

  private static int Install(string startOption) => CommandLineOptions.ExecuteCommandLineApplication(Options(startOption));

  private static string[] Options(string startOption) =>
  [
    "--runmode", "SmartClientWithIppForUniflowOnline", "--startoption", startOption, "--uniflow", "localhost",
    "--fqdn", "localhost", "--installerid", InstallerId, "--installername", "SmartClientForMac",
    "--productversion", "1.0.0", "--packageversion", "1.0.0.1",
  ];

  // Stands where AppKit's running application would be: a termination is counted and refused, so
  // the test process keeps running.
  private sealed class RecordingApplicationDelegate : NSApplicationDelegate
  {
    public int TerminationsAsked { get; private set; }

    public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
    {
      this.TerminationsAsked++;
      return NSApplicationTerminateReply.Cancel;
    }
  }

  /// <summary>
  /// Only alerts and info messages are recorded; every other member throws, so the test fails if
  /// validation opens any other dialog.
  /// </summary>
  private sealed class RecordingDialogs : IDialogs
  {
    public List<(string Title, string Message)> Alerts { get; } = new();

    public List<string> Infos { get; } = new();

    public void ShowAlert(string title, string message) => this.Alerts.Add((title, message));

    public void ShowInfo(string title, string message, List<ButtonConfiguration> buttons) => this.Infos.Add(message);

    public void ShowConnectUFODialog() => throw new NotSupportedException();

    public void ShowStatusView() => throw new NotSupportedException();

    public void CloseStatusView() => throw new NotSupportedException();

    public void ShowDeviceSelectionDialog() => throw new NotSupportedException();

    public void HideDeviceSelectionDialog() => throw new NotSupportedException();

    public void ShowLocationSelectionDialog() => throw new NotSupportedException();

    public bool ShowConfirmQuitDialog() => throw new NotSupportedException();

    public FileInfo ShowSaveFileDialog(string fileName, string extension) => throw new NotSupportedException();
  }
}
