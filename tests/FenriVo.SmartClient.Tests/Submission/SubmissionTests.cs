using System.Collections.Immutable;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Infrastructure;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Devices.Internal;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClient.Tests.Connect;
using FenriVo.SmartClient.Tests.Ipp;
using NLog;
using Unity;
using Xunit;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

namespace FenriVo.SmartClient.Tests.Submission;

// Print job submission as the app joins it: the registrations of AppDelegate.RegisterTypes (the
// configuration kept in memory instead of the app's files), a job made by the app's IPP server
// logic, signed in at the cloud stand-in; the user at the device selection window is the one
// test double (IDialogs), answering each window through its view model as the window does.
[Collection(nameof(SubmissionTests))]
public sealed class SubmissionTests : IClassFixture<CloudStandIn>, IClassFixture<LocalDevices>, IAsyncLifetime
{
  private const RunMode Mode = RunMode.SmartClientWithIppForUniflowOnline;

  private readonly LocalDevices devices;
  private readonly IppServer ippServer = new();
  private readonly IUnityContainer container = new UnityContainer();
  private readonly User user;
  private readonly Memory settings = new();

  public SubmissionTests(CloudStandIn cloud, LocalDevices devices)
  {
    this.devices = devices;
    this.user = new User(this.container);
    this.settings.Set<IRegistrationConfiguration>(new { ManagementServer = "localhost" });
    this.settings.Set<IPeerConfiguration>(new { AuthorizationKeyLength = 2048u, ManualAuthorization = true, CredentialsRenewalPeriod = 30u, CredentialsRenewalTime = DateTime.UtcNow.AddDays(30), UniFlowOnlineDomainName = "localhost" });
    this.settings.Set<ILogging>(new { Logger = LogManager.CreateNullLogger() });
    this.UseDevices(zeroTrust: false);
    this.container
      .RegisterInfrastructure(this.settings.Of<ILogging>())
      .RegisterInstance(this.settings.Of<IAuthorizationConfiguration>())
      .RegisterInstance(this.settings.Of<IRegistrationConfiguration>())
      .RegisterInstance(this.settings.Of<IPeerConfiguration>())
      .RegisterInstance(this.settings.Of<IGlobalConfiguration>())
      .RegisterInstance(this.settings.Of<IUniversalOutputQueueIppConfiguration>())
      .RegisterInstance(this.settings.Of<IEmergencyModeConfiguration>())
      .RegisterInstance(this.settings.Of<IProxyCredentialProvider>())
      .RegisterInstance<IDialogs>(this.user)
      .RegisterRemoteData(Mode)
      .RegisterLogic(Mode)
      .RegisterViewModel();
  }

  /// <summary>Signs in at the stand-in as the connect window does: every job needs a user.</summary>
  public async Task InitializeAsync()
  {
    var authorization = this.container.Resolve<IPeerAuthorizationService>();
    var login = authorization.GetAuthorizationRetrievalInformation();
    var data = await CloudStandIn.SignInAsync(login.AuthorizationUrl.Value, login.Secret.Value, "alice");
    Assert.True(await authorization.ProcessRetrievedAuthorizationDataAsync(data, CancellationToken.None));
  }

  public Task DisposeAsync()
  {
    this.container.Dispose();
    this.ippServer.Dispose();
    return Task.CompletedTask;
  }

  [Fact]
  public async Task SecurePrint_ChosenInTheSelection_IsUploaded()
  {
    this.UseDevices(zeroTrust: false, Printer(Guid.NewGuid(), this.devices.PrinterUri, null));
    this.user.Answers.Enqueue(Pick(DeviceSelectionAction.SecurePrint));

    await this.RunAsync();

    Assert.Equal(["SelectPrinter"], this.user.Shown);
  }

  [Fact]
  public async Task ZeroTrust_ChosenPrinter_GetsTheEnvelopeUploadedAndReported()
  {
    // A device of the stand-in's list, as the device retrieval keeps it.
    var device = (await this.container.Resolve<IUniflowOnlineAuthenticatedServer>().SendUniversalOutputQueueZeroTrustPrintersRequestAsync(CancellationToken.None)).Values.First();
    this.UseDevices(zeroTrust: true, Printer(device.Id.Value, device.IppPrinterUri?.Value, null));
    this.user.Answers.Enqueue(Pick(DeviceSelectionAction.DirectPrint, device.Id));

    await this.RunAsync();

    // A refused job, upload or readiness would show the selection again with another state.
    Assert.Equal(["SelectPrinter"], this.user.Shown);
  }

  [Fact]
  public async Task IppDirect_ChosenPrinter_ReceivesTheJob()
  {
    var printer = Printer(Guid.NewGuid(), this.devices.PrinterUri, null);
    this.UseDevices(zeroTrust: false, printer);
    this.user.Answers.Enqueue(Pick(DeviceSelectionAction.DirectPrint, printer.Id));

    await this.RunAsync();

    Assert.Equal(["SelectPrinter"], this.user.Shown);
    for (var waited = System.Diagnostics.Stopwatch.StartNew(); this.devices.Spool.GetFiles().Length == 0 && waited.Elapsed < TimeSpan.FromSeconds(10);)
    {
      await Task.Delay(100);
    }
    Assert.Equal(Document, File.ReadAllText(Assert.Single(this.devices.Spool.GetFiles()).FullName));
  }

  [Fact]
  public async Task PublicPrint_UnknownIdentifierThenAnAddress_AsksAgainThenSubmits()
  {
    this.user.Answers.Enqueue(Enter("nobody"));
    this.user.Answers.Enqueue(Enter("alice@example.com"));
    this.user.Answers.Enqueue(Close(MessageWindowAction.Continue));

    await this.container.Resolve<PublicPrintJobSubmissionWorkflow>().StartWorkflowAsync(await this.JobAsync(), CancellationToken.None);

    Assert.Equal(["EnterPublicPrintUser", "FailedToResolvePublicPrintUser", "SubmissionComplete"], this.user.Shown);
  }

  /// <summary>
  /// In emergency mode, or when the secure print upload fails (here: the cloud is out of reach
  /// after signing in, a host name that never resolves), the job goes to an emergency printer's
  /// mailbox; secure print is the only option, so no selection window precedes it.
  /// </summary>
  [Theory]
  [InlineData(true)]
  [InlineData(false)]
  public async Task Mailbox_InEmergencyModeOrAfterAFailedSecurePrint_ReceivesTheEnvelopeOnPort9100(bool emergencyMode)
  {
    if (emergencyMode)
    {
      this.container.Resolve<IEmergencyModeService>().EnableTemporaryEmergencyMode();
    }
    else
    {
      this.settings.Set<IRegistrationConfiguration>(new { ManagementServer = "cloud.invalid" });
    }
    var mailbox = Printer(Guid.NewGuid(), null, 1);
    this.settings.Set<IEmergencyModeConfiguration>(new { Printers = ImmutableList.Create<IPdfMailboxPrinter>(mailbox) });
    this.user.Answers.Enqueue(Pick(DeviceSelectionAction.DirectPrint, mailbox.Id));
    using var listener = new TcpListener(IPAddress.Loopback, 9100);
    listener.Start();
    var received = ReceiveAsync(listener);

    await this.RunAsync();

    Assert.Equal(["SecurePrintServerNotReachable"], this.user.Shown);
    var envelope = Encoding.Latin1.GetString(await received.WaitAsync(TimeSpan.FromSeconds(30)));
    Assert.StartsWith("\u00cd\u00ca", envelope);
    Assert.Contains(Document, envelope);
  }

  [Fact]
  public async Task EmergencyModeWithZeroTrust_OffersOnlyARetryOfSecurePrint()
  {
    this.container.Resolve<IEmergencyModeService>().EnableTemporaryEmergencyMode();
    this.UseDevices(zeroTrust: true);
    this.user.Answers.Enqueue(Close(MessageWindowAction.Continue));
    this.user.Answers.Enqueue(Close(MessageWindowAction.Cancel));

    await Assert.ThrowsAnyAsync<OperationCanceledException>(() => this.RunAsync());

    // The retry is refused while offline, so the window comes back until the user cancels.
    Assert.Equal(["UnableToProcessPrintJob", "UnableToProcessPrintJob"], this.user.Shown);
  }

  private const string Document = "%PDF-1.4 submission test";

  private static DeviceSelectionResult Pick(DeviceSelectionAction action, DeviceId printer = null) => new DeviceSelectionResult { Action = action, SelectedDeviceId = printer };

  private static MessageWindowResult Close(MessageWindowAction action) => new MessageWindowResult { Action = action };

  private static InputWindowResult Enter(string value) => new InputWindowResult { Action = MessageWindowAction.Continue, InputValue = value };

  private static PdfMailboxPrinter Printer(Guid id, Uri ippUri, ushort? mailbox) => new()
  {
    Id = new DeviceId(id),
    Name = new DeviceName("Printer"),
    SerialNumber = new DeviceSerialNumber(id.ToString("N")),
    Vendor = new DeviceManufacturer("Test"),
    Model = new DeviceModelName("Test"),
    Location = new DeviceLocationDescription("Here"),
    IpAddress = new DeviceIpAddress(IPAddress.Loopback),
    IppPrinterUri = ippUri is null ? null : new DeviceIppUri(ippUri),
    CpcaMailbox = mailbox is null ? null : new DeviceCpcaMailbox(mailbox.Value),
  };

  /// <summary>What the device retrieval keeps: the printers, with the secure print option offered.</summary>
  private void UseDevices(bool zeroTrust, params PdfMailboxPrinter[] printers)
  {
    this.settings.Set<IUniversalOutputQueueIppConfiguration>(new
    {
      Printers = printers.ToImmutableList<IIppPrinter>(),
      IsUniversalOutputQueueEnabled = true,
      IsSecurePrintOptionEnabled = true,
      IsZeroTrustConfigurationEnabled = zeroTrust,
      MaximumRequestPayloadLength = 100_000_000ul,
    });
    this.settings.Set<IEmergencyModeConfiguration>(new { Printers = printers.ToImmutableList<IPdfMailboxPrinter>() });
  }

  private async Task RunAsync()
    => await this.container.Resolve<PrintJobSubmissionWorkflow>().StartWorkflowAsync(await this.JobAsync(), CancellationToken.None);

  /// <summary>A Print-Job as the app's IPP server receives it, made into a job by 009.</summary>
  private async Task<IJob> JobAsync()
  {
    var response = await this.ippServer.ServeAsync(new IppRequest(
      OperationId.PrintJob,
      new RequestId(1),
      [AttributeGroup.Operation(IppServer.OperationAttributes(Attribute.DocumentFormat("application/pdf"))), AttributeGroup.Job(Attribute.OrientationRequested(OrientationRequested.Portrait))],
      this.ippServer.Document(Document)));
    Assert.Equal(StatusCode.SuccessfulOk, response.StatusCode);
    return this.ippServer.Submitted.Last().Job;
  }

  /// <summary>The device's port 9100, as `nc -l` keeps what it is sent.</summary>
  private static async Task<byte[]> ReceiveAsync(TcpListener listener)
  {
    using var client = await listener.AcceptTcpClientAsync();
    using var content = new MemoryStream();
    await client.GetStream().CopyToAsync(content);
    return content.ToArray();
  }

  /// <summary>
  /// The user at the device selection window: each window the workflow opens is answered with the
  /// next scripted answer, set on the view model and sent with its command as the window does.
  /// </summary>
  private sealed class User(IUnityContainer container) : IDialogs
  {
    public Queue<DeviceSelectionWindowResult> Answers { get; } = new();

    public List<string> Shown { get; } = [];

    public void ShowDeviceSelectionDialog()
    {
      var viewModel = container.Resolve<IDeviceSelectionViewModel>();
      // Selection, message and input windows each say their state.
      var parameters = viewModel.Information.Value.Parameters;
      this.Shown.Add(parameters.GetType().GetProperty("State").GetValue(parameters).ToString());
      viewModel.Result = this.Answers.Dequeue();
      viewModel.SelectCommand.Execute();
    }

    // Windows other than the device selection are not expected here.
    public void HideDeviceSelectionDialog() { }
    public void ShowConnectUFODialog() => throw new InvalidOperationException("Not signed in.");
    public void ShowStatusView() { }
    public void CloseStatusView() { }
    public void ShowLocationSelectionDialog() => throw new InvalidOperationException("Location window.");
    public void ShowAlert(string title, string message) => throw new InvalidOperationException(message);
    public void ShowInfo(string title, string message, List<ButtonConfiguration> buttons) => throw new InvalidOperationException(message);
    public bool ShowConfirmQuitDialog() => false;
    public FileInfo ShowSaveFileDialog(string fileName, string extension) => null;
  }

  /// <summary>
  /// Configuration kept in memory: each interface reads its properties by name from what was set
  /// for it (the type's default when unset); its Update calls store their arguments, each in the
  /// property of its type or else property by property.
  /// </summary>
  private sealed class Memory
  {
    private readonly Dictionary<Type, Dictionary<string, object>> values = [];

    public void Set<T>(object settings)
    {
      foreach (var property in settings.GetType().GetProperties())
      {
        this.Of(typeof(T))[property.Name] = property.GetValue(settings);
      }
    }

    public T Of<T>()
    {
      T proxy = DispatchProxy.Create<T, Proxy>();
      ((Proxy)(object)proxy).Init(typeof(T), this.Of(typeof(T)));
      return proxy;
    }

    private Dictionary<string, object> Of(Type type)
      => this.values.TryGetValue(type, out var found) ? found : this.values[type] = new(StringComparer.OrdinalIgnoreCase);

    public class Proxy : DispatchProxy
    {
      private Type type;
      private Dictionary<string, object> values;

      internal void Init(Type type, Dictionary<string, object> values) => (this.type, this.values) = (type, values);

      protected override object Invoke(MethodInfo method, object[] args)
      {
        if (method.Name.StartsWith("get_", StringComparison.Ordinal))
        {
          return this.values.TryGetValue(method.Name[4..], out var value) ? value
            : method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
        }
        foreach (var argument in args.Where(argument => argument is not null && method.Name.StartsWith("Update", StringComparison.Ordinal)))
        {
          if (this.type.GetProperties().FirstOrDefault(property => property.PropertyType == argument.GetType()) is { } slot)
          {
            this.values[slot.Name] = argument;
            continue;
          }
          foreach (var property in argument.GetType().GetProperties())
          {
            this.values[property.Name] = property.GetValue(argument);
          }
        }
        return null;
      }
    }
  }
}

/// <summary>
/// Runs after the other tests: a cloud stand-in started (and stopped) by another class's fixture
/// is then no longer shared by accident, and port 9100 is free.
/// </summary>
[CollectionDefinition(nameof(SubmissionTests), DisableParallelization = true)]
public sealed class SubmissionCollection;
