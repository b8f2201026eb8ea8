using System.Collections.Immutable;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;
using Newtonsoft.Json;
using NLog;
using Unity;
using Xunit;

namespace FenriVo.SmartClient.Tests.PrintSystem;

// PrinterMonitoringManager's rules on queue names, through StartPrinterMonitoringAsync and
// GetMonitoringKind, over test-double queues (the real ones are shared by the whole machine).
public sealed class PrinterMonitoringTests
{
  // Rule 1: secure print for "HR-<digits>" (a raw expression); rule 2: accounting only for any name
  // or description containing "Office" or "Lab" (one a line, CRLF as the service may send), except
  // "Guest".
  private const string Rules = """
    {"PeersConfigurationId":"5c0e4c52-2a0e-4d4b-9a57-3f1a6f0b7a10","EnableSecurePrint":true,"EnableAccountingOnly":true,
     "PrinterMonitoringRules":[
       {"RuleType":"SecurePrint","IncludeSpoolerNames":"{^HR-\\d+$}","ExcludeSpoolerNames":null},
       {"RuleType":"AccountingOnly","IncludeSpoolerNames":"Office\r\nLab","ExcludeSpoolerNames":"Guest"}]}
    """;

  private readonly HashSet<string> monitored = new();
  private readonly List<(IImmutableList<string> Secure, IImmutableList<string> Accounting)> saved = new();
  private int asked;

  [Theory]
  [InlineData(RunMode.SmartClientForUniflowOnline, true)]
  [InlineData(RunMode.SmartClientWithIppForUniflowOnline, false)]
  public async Task FetchedRules_PickTheKindPerQueue_AndTheIppModeLeavesSecurePrintQueuesUnmonitored(RunMode runMode, bool securePrintMonitored)
  {
    var printers = this.Printers(("HR-12", "HR"), ("HR-12a", "HR"), ("Office-1", "Floor 1"), ("Q7", "Lab printer"), ("Office-Guest", "Floor 1"));
    var manager = await this.StartAsync(runMode, printers, JsonConvert.DeserializeObject<PrinterMonitoringConfigurationResponse>(Rules), [], []);

    Assert.Equal(PrinterMonitoringKind.AccountingOnly, manager.GetMonitoringKind(printers[2]));
    Assert.Equal(PrinterMonitoringKind.AccountingOnly, manager.GetMonitoringKind(printers[3])); // by its description
    Assert.Equal(PrinterMonitoringKind.NoMonitoring, manager.GetMonitoringKind(printers[1])); // the expression is anchored
    Assert.Equal(PrinterMonitoringKind.NoMonitoring, manager.GetMonitoringKind(printers[4])); // excluded
    if (securePrintMonitored)
      Assert.Equal(PrinterMonitoringKind.SecurePrint, manager.GetMonitoringKind(printers[0]));
    Assert.Equal(new[] { "Office-1", "Q7" }.Concat(securePrintMonitored ? ["HR-12"] : []).Order(), this.monitored.Order());
    Assert.Equal(["HR-12"], this.saved[^1].Secure);
    Assert.Equal(["Office-1", "Q7"], this.saved[^1].Accounting.Order());
  }

  [Theory]
  [InlineData(RunMode.SmartClientForUniflowOnline, true)]
  [InlineData(RunMode.SmartClientWithIppForUniflowOnline, false)]
  public async Task StoredConfiguration_IsAppliedBeforeTheFirstFetch_AndTheIppModeDropsSecurePrintQueues(RunMode runMode, bool securePrintKept)
  {
    var printers = this.Printers(("HR-12", "HR"), ("Office-1", "Floor 1"), ("Lab", "Lab"));
    this.monitored.Add("Lab"); // monitored before, but no longer in the stored configuration

    var manager = await this.StartAsync(runMode, printers, null, ["HR-12"], ["Office-1"]);

    Assert.Equal(securePrintKept ? PrinterMonitoringKind.SecurePrint : PrinterMonitoringKind.NoMonitoring, manager.GetMonitoringKind(printers[0]));
    Assert.Equal(PrinterMonitoringKind.AccountingOnly, manager.GetMonitoringKind(printers[1]));
    Assert.Equal(PrinterMonitoringKind.NoMonitoring, manager.GetMonitoringKind(printers[2]));
    Assert.Equal(securePrintKept ? ["HR-12", "Office-1"] : ["Office-1"], this.monitored.Order());
    Assert.Equal(securePrintKept ? ["HR-12"] : [], this.saved[^1].Secure);
  }

  private IPrinter[] Printers(params (string Name, string Description)[] queues) =>
    queues.Select(q => (IPrinter)new FakePrinter(q.Name, q.Description, this.monitored)).ToArray();

  // Starts the manager as the app does and stops it once its loop has asked the service and it has
  // saved its configuration (after the stored one, and after the fetched one when the service
  // answers; without a response the service never answers).
  private async Task<IPrinterMonitoringManager> StartAsync(RunMode runMode, IPrinter[] printers,
    PrinterMonitoringConfigurationResponse response, string[] secure, string[] accounting)
  {
    object Save(object[] lists)
    {
      lock (this.saved)
        this.saved.Add(((IImmutableList<string>)lists[0], (IImmutableList<string>)lists[1]));
      return null;
    }

    var configuration = Fake<IPrinterMonitoringConfiguration>.Of((member, args) => member switch
    {
      "get_SecureInputPrinterNames" => secure.ToImmutableList(),
      "get_AccountingOnlyPrinterNames" => accounting.ToImmutableList(),
      "Update" => Save(args),
      _ => null,
    });
    var server = Fake<IUniflowOnlineAuthenticatedServer>.Of((member, args) => Interlocked.Increment(ref this.asked) > 0 && response != null
      ? Task.FromResult(response) : Task.Delay(Timeout.Infinite, (CancellationToken)args[0]).ContinueWith(_ => response));
    var printSystem = Fake<IPrintSystem>.Of((_, _) => new FakePrinters(printers.Select(p => p.Clone())));
    var flags = new UnityContainer().RegisterCommonConfigurationData(runMode).Resolve<IFlagProvider>();

    var manager = new PrinterMonitoringManager(server, Fake<IPeerRegistrationService>.Of((_, _) => null), configuration, printSystem, flags, LogManager.CreateNullLogger());
    using var cancellation = new CancellationTokenSource();
    var running = manager.StartPrinterMonitoringAsync(cancellation.Token);
    await AccountingUploadTests.WaitUntilAsync(() => this.asked > 0 && this.saved.Count >= (response == null ? 1 : 2), 10);
    cancellation.Cancel();
    await running;
    return manager;
  }
}
