using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;
using FenriVo.SmartClientMac;
using Newtonsoft.Json;
using NLog;
using Unity;
using Xunit;
using Xunit.Abstractions;
using RealPrintSystem = FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal.PrintSystem;

namespace FenriVo.SmartClient.Tests.PrintSystem;

// A job printed to SmartClientQueue (stubs/setup) goes through CUPS and its backend stubs/cups/mom to
// the app's socket, served by FenriVo.SmartClientMac's connector and request handler joined as the app joins them, with
// FenriVo.SmartClient.Shared's PrintJobManager and PrintSystem over the print library; the queue counts as secure print.
public sealed class BackendConnectorTests(ITestOutputHelper output)
{
  private const string Queue = "SmartClientQueue";
  private const string JobFolder = "/Users/Shared/.smartclient";
  private static readonly string SocketPath = $"/private/tmp/mom_{getuid()}.sock";
  private const string TwoA4Pages = "%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n"
    + "2 0 obj << /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 /MediaBox [0 0 595 842] >> endobj\n"
    + "3 0 obj << /Type /Page /Parent 2 0 R >> endobj\n4 0 obj << /Type /Page /Parent 2 0 R >> endobj\ntrailer << /Root 1 0 R >>\n%%EOF\n";

  [Fact]
  public async Task PrintedJob_IsAnsweredHoldAndHeld_AndAFileOutsideTheJobFolderIsRefused()
  {
    if (await SendAsync(null) != null)
    {
      output.WriteLine($"Not run: a running app owns {SocketPath}.");
      return;
    }
    var local = Directory.CreateTempSubdirectory("backend-test-");
    var configuration = AccountingUploadTests.SystemConfiguration(local);
    // Info files left empty or cut short by a crash while they were written: the manager starts.
    configuration.LocalPrintJobFolder.Create();
    File.WriteAllText(Path.Combine(configuration.LocalPrintJobFolder.FullName, $"empty.{configuration.PrintJobInfoExtension}"), "");
    File.WriteAllText(Path.Combine(configuration.LocalPrintJobFolder.FullName, $"cut.{configuration.PrintJobInfoExtension}"), """{"GlobalId":""");
    var container = new UnityContainer()
      .RegisterInstance<ILogger>(LogManager.CreateNullLogger())
      .RegisterInstance(configuration)
      .RegisterInstance(Fake<IPrinterMonitoringManager>.Of((member, args) => member == "GetMonitoringKind"
        ? ((IPrinter)args[0]).Name == Queue ? PrinterMonitoringKind.SecurePrint : PrinterMonitoringKind.NoMonitoring : null))
      .RegisterInstance(Fake<IAccountingUploadManager>.Of((_, _) => Task.CompletedTask))
      .RegisterType<IPrintJobManager, PrintJobManager>(TypeLifetime.PerContainer)
      .RegisterType<IPrintSystem, RealPrintSystem>(TypeLifetime.PerContainer);
    var app = typeof(AppDelegate).Assembly;
    app.GetType("FenriVo.SmartClientMac.Logic.UnityContainerExtensions", true).GetMethod("RegisterLogicForMac")!
      .Invoke(null, [container, RunMode.SmartClientWithIppForUniflowOnline]);
    var connectorType = app.GetType("FenriVo.SmartClientMac.Logic.Cups.ICupsBackendConnector", true);
    var (printSystem, manager) = (container.Resolve<IPrintSystem>(), container.Resolve<IPrintJobManager>());
    using var cancellation = new CancellationTokenSource();
    var receiving = (Task)connectorType.GetMethod("StartReceiverAsync")!.Invoke(container.Resolve(connectorType), [cancellation.Token]);
    uint jobId = 0;
    try
    {
      await AccountingUploadTests.WaitUntilAsync(() => SendAsync(null).Result != null); // ignored: an empty request
      var pdf = Path.Combine(local.FullName, "two-pages.pdf");
      File.WriteAllText(pdf, TwoA4Pages);
      var title = $"backend-test-{Guid.NewGuid():N}";
      jobId = uint.Parse(Regex.Match(Run("lp", "-d", Queue, "-t", title, pdf), Queue + @"-(\d+)").Groups[1].Value);

      // The backend exits with CUPS's hold status for Hold; the manager keeps the job's analysis and
      // its spool file, moved out of the shared folder.
      await AccountingUploadTests.WaitUntilAsync(() => Status(printSystem, jobId) == PrintJobStatus.Held, 30);
      await AccountingUploadTests.WaitUntilAsync(() => manager.EnumerateInfos().Any(i => i.Id.Value == jobId));
      var info = (PrintJobInfo)manager.EnumerateInfos().Single(i => i.Id.Value == jobId);
      using (var printer = printSystem.GetPrinter(Queue))
        Assert.Equal((title, printer.DescriptiveName, 2u, "A4"), (info.Name, info.PrinterName, info.Pages, info.PageSizeName));
      Assert.Equal(local.FullName, info.SpoolFilePath!.Directory!.Parent!.FullName);
      Assert.True(info.SpoolFilePath.Exists);
      Assert.Empty(Directory.GetFiles(JobFolder, $"mom-{jobId}-*"));

      // The backend's request again for the held job: the answer is Hold, the new file is dropped.
      var again = $"backend-test-{jobId}.spool";
      File.WriteAllText(Path.Combine(JobFolder, again), "again");
      Assert.Equal("""{"JobOperation":{"Operation":"Hold"}}""", await SendAsync(Request(jobId, title, again)));
      Assert.False(File.Exists(Path.Combine(JobFolder, again)));

      // A file outside the job folder (relative, rooted, a sibling folder): no answer, file untouched.
      foreach (var name in new[] { Path.GetRelativePath(JobFolder, pdf), pdf, "../.smartclientX/a.pdf" })
        Assert.Equal("", await SendAsync(Request(jobId, title, name)));
      Assert.True(File.Exists(pdf));
      Assert.Equal(PrintJobStatus.Held, Status(printSystem, jobId));
    }
    finally
    {
      if (jobId != 0)
        Run("cancel", "-x", $"{Queue}-{jobId}");
      cancellation.Cancel();
      await receiving;
      container.Dispose();
      local.Delete(true);
      Array.ForEach(Directory.GetFiles(JobFolder, $"mom-{jobId}-*"), File.Delete);
    }
  }

  // The backend's request (stubs/cups/mom).
  private static string Request(uint jobId, string title, string filename) => $$$"""
    {"JobInformation":{"JobID":{{{jobId}}},"Username":"root","Jobname":"{{{title}}}","Copies":1,"FINAL_CONTENT_TYPE":"application/pdf",
     "PRINTER":"{{{Queue}}}","PRINTER_INFO":"","SOFTWARE":"CUPS","Backend":"mom","Filename":{{{JsonConvert.ToString(filename)}}}}}
    """;

  // Sends as the backend does (the request, then the end of the sending side) and reads the answer;
  // null when nothing listens on the socket.
  private static async Task<string> SendAsync(string request)
  {
    using var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
    if (await socket.ConnectAsync(new UnixDomainSocketEndPoint(SocketPath)).ContinueWith(t => t.IsFaulted))
      return null;
    await socket.SendAsync(Encoding.UTF8.GetBytes(request ?? ""));
    socket.Shutdown(SocketShutdown.Send);
    var answer = new List<byte>();
    var buffer = new byte[4096];
    for (int read; (read = await socket.ReceiveAsync(buffer, SocketFlags.None).WaitAsync(TimeSpan.FromSeconds(20))) > 0;)
      answer.AddRange(buffer.Take(read));
    return Encoding.UTF8.GetString(answer.ToArray());
  }

  private static PrintJobStatus Status(IPrintSystem printSystem, uint jobId)
  {
    using var job = printSystem.GetPrintJob(new PrintJobId(jobId));
    return job.Status;
  }

  private static string Run(string file, params string[] arguments)
  {
    using var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true })!;
    var text = process.StandardOutput.ReadToEnd();
    process.WaitForExit();
    return text;
  }

  [DllImport("libc")]
  private static extern uint getuid();
}
