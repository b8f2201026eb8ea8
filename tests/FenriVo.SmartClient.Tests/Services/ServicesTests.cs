using System.Collections.Immutable;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json.Nodes;
using FenriVo.SmartClient.Shared.Infrastructure;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Diagnostics;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Localization;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClient.Tests.Connect;
using FenriVo.SmartClient.Tests.Submission;
using NLog;
using Unity;
using Xunit;
using Diagnostic = FenriVo.SmartClient.Shared.Resources.StatusView.Diagnostic;

namespace FenriVo.SmartClient.Tests.Services;

// The jobs the app keeps going once connected (emergency mode, diagnostics, device retrieval, the
// help link) as the app joins them: the registrations of AppDelegate.RegisterTypes, the
// configuration kept in memory instead of the app's files, signed in at a cloud stand-in started
// with the options each test needs. In the submission tests' collection, which runs alone after
// the others, so no other test shares the stand-in on port 443 meanwhile.
[Collection(nameof(SubmissionTests))]
public sealed class ServicesTests : IDisposable
{
  private const string LogLine = "diagnostics test log line";

  private readonly DirectoryInfo folder = Directory.CreateTempSubdirectory("services-test-");
  private readonly User user = new();

  public void Dispose() => this.folder.Delete(recursive: true);

  [Fact]
  public async Task EmergencyMode_OnAtTheCloud_TurnsTheConnectionOff()
  {
    using var cloud = new StandIn("emergency=5");
    using var container = await this.ConnectedAsync();
    var service = container.Resolve<IEmergencyModeService>();
    var about = container.Resolve<IAboutViewModel>();
    var changed = new TaskCompletionSource();
    service.EmergencyModeChanged += (_, _) => changed.TrySetResult();
    using var stop = new CancellationTokenSource();

    var loop = service.StartEmergencyModeStatusRetrievalAsync(stop.Token);
    await changed.Task.WaitAsync(TimeSpan.FromSeconds(30));

    Assert.True(service.IsEmergencyMode);
    Assert.False(container.Resolve<IUniflowOnlineConnectionService>().IsEnabled);
    // The about window's status shows the end the cloud gave (5 minutes, rounded up by the stand-in).
    Assert.InRange(about.EmergencyModeEndDate.Value.Value - DateTime.UtcNow, TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(6));
    var offline = await Assert.ThrowsAsync<HttpRequestException>(() => container.Resolve<IUniflowOnlineAuthenticatedServer>().SendDiagnosticsConfigurationRequestAsync(CancellationToken.None));
    Assert.Contains("Offline", offline.Message);
    await stop.CancelAsync();
    await loop;
  }

  [Fact]
  public async Task Diagnostics_UploadEnabled_SendsTheZipOfLogVersionAndConfiguration()
  {
    using var cloud = new StandIn("diagnosticsLogging=true");
    using var container = await this.ConnectedAsync();
    var about = container.Resolve<IAboutViewModel>();
    // As the about window does when it opens: the cloud's setting turns upload on.
    container.Resolve<IDiagnosticsService>().StartReceiveDiagnosticsConfiguration();
    for (var waited = System.Diagnostics.Stopwatch.StartNew(); !about.IsDiagnosticsUploadEnabled.Value; await Task.Delay(100))
    {
      Assert.True(waited.Elapsed < TimeSpan.FromSeconds(10), "Upload stays disabled.");
    }
    var done = new TaskCompletionSource();
    about.IsExecutingDiagnosticsCommand.ValueChanged += (_, e) => { if (!e.NewValue) done.TrySetResult(); };

    about.DiagnosticsCommand.Execute();
    await done.Task.WaitAsync(TimeSpan.FromSeconds(30));

    // The sent alert, then its "Save logs" button: the zip that was sent is saved where the user says.
    var (title, message) = Assert.Single(this.user.Infos);
    Assert.Equal(Diagnostic.SendDiagnosticsTitle, title);
    var sent = Assert.Single(cloud.Data.GetFiles("*.zip", SearchOption.AllDirectories));
    Assert.Contains(Path.GetFileNameWithoutExtension(sent.Name), message);
    Assert.Equal(File.ReadAllBytes(sent.FullName), File.ReadAllBytes(this.user.Saved.FullName));
    this.user.Saved.Delete();
    using var zip = ZipFile.OpenRead(sent.FullName);
    Assert.Equal(["SmartClientDiagnostics.log", "SCfM_Version.txt", "global.conf", "peer.conf"], zip.Entries.Select(entry => entry.Name));
    Assert.Equal(LogLine, Text(zip, "SmartClientDiagnostics.log").Trim());
    Assert.Equal("Version: 1.0.0\r\nPackage Version: 1.0.0.1\r\nPackage name: SmartClientForMac", Text(zip, "SCfM_Version.txt").Trim());
    Assert.Equal("global", Text(zip, "global.conf"));
    Assert.Equal("peer", Text(zip, "peer.conf"));
  }

  [Fact]
  public async Task DeviceRetrieval_StoresTheCloudsPrintersForSelectionAndEmergencyMode()
  {
    using var cloud = new StandIn();
    using var container = await this.ConnectedAsync();
    var stored = new TaskCompletionSource();
    container.Resolve<IUniversalOutputQueueIppConfiguration>().ConfigurationChanged += (_, _) => stored.TrySetResult();
    using var stop = new CancellationTokenSource();
    var devices = container.Resolve<IDeviceManagementService>();

    var loop = devices.StartDevicesRetrievalAsync(stop.Token);
    await stored.Task.WaitAsync(TimeSpan.FromSeconds(30));
    await stop.CancelAsync();
    await loop;

    // The stand-in serves the printers of its devices file (ipppdf: those with an IPP URI).
    var served = JsonNode.Parse(File.ReadAllText(Path.Combine(Repository, "stubs/CloudServer/devices.json")))!["Printers"]!.AsArray();
    Assert.Equal(served.Select(printer => (Guid.Parse((string)printer["Id"]), (string)printer["IppPrinterUri"])),
      devices.GetIppDevices().Select(printer => (printer.Id.Value, printer.IppPrinterUri.Value.AbsoluteUri)));
    Assert.Equal(served.Select(printer => (ushort?)printer["CpcaMailbox"]), devices.GetPdfMailboxDevices().Select(printer => printer.CpcaMailbox?.Value));
    Assert.True(container.Resolve<IUniversalOutputQueueIppConfiguration>() is { IsUniversalOutputQueueEnabled: true, IsSecurePrintOptionEnabled: true, IsZeroTrustConfigurationEnabled: false });
    Assert.False(container.Resolve<IEmergencyModeConfiguration>().IsBudgetingEnabled);
  }

  /// <summary>
  /// The help link is in the first language of the user's (LANG, as the app's localization
  /// provider reads it) that the catalog supports, else English; without help resources in the
  /// catalog there is no catalog, which the Help menu answers with its "no help" alert.
  /// </summary>
  [Theory]
  [InlineData("de_CH.UTF-8", false, "https://localhost/help/de/mac")]
  [InlineData("fr_FR.UTF-8", false, "https://localhost/help/en/mac")]
  [InlineData("de_CH.UTF-8", true, null)]
  public async Task ResourceCatalog_PicksTheHelpLanguageOrHasNoHelp(string lang, bool noHelp, string helpLink)
  {
    using var cloud = new StandIn(noHelp ? ["noHelp=true"] : []);
    var before = Environment.GetEnvironmentVariable("LANG");
    Environment.SetEnvironmentVariable("LANG", lang);
    try
    {
      using var container = this.Container();
      var catalogs = container.Resolve<IResourceCatalogService>();
      var catalog = await catalogs.FindResourceCatalogAsync(CancellationToken.None);

      Assert.Equal(helpLink, catalog?.HelpLink.AbsoluteUri);
      // A missing catalog is asked for again at the next call.
      Assert.Equal(helpLink is null, await catalogs.FindResourceCatalogAsync(CancellationToken.None) is null);
    }
    finally
    {
      Environment.SetEnvironmentVariable("LANG", before);
    }
  }

  private static string Repository => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));

  private static string Text(ZipArchive zip, string name) => new StreamReader(zip.GetEntry(name)!.Open()).ReadToEnd();

  private IUnityContainer Container() => AppServices.Container(this.folder, this.user, LogLine);

  private Task<IUnityContainer> ConnectedAsync() => AppServices.ConnectedAsync(this.Container());

  /// <summary>The user at the about window: takes the alert's "Save logs" button and names the file.</summary>
  private sealed class User : IDialogs
  {
    public List<(string Title, string Message)> Infos { get; } = [];

    public FileInfo Saved { get; private set; }

    public void ShowInfo(string title, string message, List<ButtonConfiguration> buttons)
    {
      this.Infos.Add((title, message));
      buttons.FirstOrDefault(button => button.Text == Diagnostic.SaveLogButton)?.Action();
    }

    public FileInfo ShowSaveFileDialog(string fileName, string extension)
      => this.Saved = new FileInfo(Path.Combine(Path.GetTempPath(), $"services-test-{Guid.NewGuid():N}{extension}"));

    public void ShowAlert(string title, string message) => this.Infos.Add((title, message));
    public void ShowDeviceSelectionDialog() => throw new InvalidOperationException("No job here.");
    public void HideDeviceSelectionDialog() { }
    public void ShowConnectUFODialog() => throw new InvalidOperationException("Not signed in.");
    public void ShowStatusView() { }
    public void CloseStatusView() { }
    public void ShowLocationSelectionDialog() => throw new InvalidOperationException("Location window.");
    public bool ShowConfirmQuitDialog() => false;
  }

  /// <summary>
  /// Configuration kept in memory: getters read what was set or updated; an Update stores each
  /// argument in the property of its name or type, else the argument's own properties, and raises
  /// ConfigurationChanged.
  /// </summary>
  public class Settings : DispatchProxy
  {
    private readonly Dictionary<string, object> values = new(StringComparer.OrdinalIgnoreCase);
    private Type type;
    private EventHandler changed;

    public static T Of<T>(object initial = null)
    {
      T proxy = Create<T, Settings>();
      var settings = (Settings)(object)proxy;
      settings.type = typeof(T);
      settings.Store(initial);
      return proxy;
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
      if (method.Name.StartsWith("get_", StringComparison.Ordinal))
      {
        return this.values.TryGetValue(method.Name[4..], out var value) ? value
          : method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
      }
      if (method.Name == "add_ConfigurationChanged")
      {
        this.changed += (EventHandler)args[0];
      }
      else if (method.Name.StartsWith("Update", StringComparison.Ordinal))
      {
        var parameters = method.GetParameters();
        for (int i = 0; i < args.Length; i++)
        {
          var slot = this.type.GetProperties().FirstOrDefault(property => string.Equals(property.Name, parameters[i].Name, StringComparison.OrdinalIgnoreCase))
            ?? this.type.GetProperties().FirstOrDefault(property => property.PropertyType == parameters[i].ParameterType);
          if (slot is null)
            this.Store(args[i]);
          else
            this.values[slot.Name] = args[i];
        }
        this.changed?.Invoke(this, EventArgs.Empty);
      }
      return null;
    }

    private void Store(object source)
      => Array.ForEach(source?.GetType().GetProperties() ?? [], property => this.values[property.Name] = property.GetValue(source));
  }
}
