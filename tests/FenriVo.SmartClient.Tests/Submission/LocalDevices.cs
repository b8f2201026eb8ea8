using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace FenriVo.SmartClient.Tests.Submission;

/// <summary>
/// An IPP printer on this machine for the direct-print path: ippeveprinter (Debian
/// cups-ipp-utils) on a free localhost port, keeping the jobs it receives in a folder. Its DNS-SD
/// client needs a D-Bus even with DNS-SD off, so a private bus runs beside it.
/// </summary>
public sealed class LocalDevices : IDisposable
{
  private readonly DirectoryInfo folder = Directory.CreateTempSubdirectory("ippeveprinter-");
  private readonly List<Process> processes = [];

  public LocalDevices()
  {
    var bus = this.Start(new ProcessStartInfo("dbus-daemon", ["--session", "--nofork", "--print-address", "--address=unix:tmpdir=" + this.folder.FullName]));
    string address = bus.StandardOutput.ReadLine();

    var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    int port = ((IPEndPoint)listener.LocalEndpoint).Port;
    listener.Stop();
    this.PrinterUri = new Uri($"ipp://localhost:{port}/ipp/print");
    this.Spool = this.folder.CreateSubdirectory("spool");
    var printer = new ProcessStartInfo("ippeveprinter", ["-p", port.ToString(), "-n", "localhost", "-d", this.Spool.FullName, "-k", "-r", "off", "-f", "application/pdf", "Test Printer"]);
    printer.Environment["DBUS_SYSTEM_BUS_ADDRESS"] = address;
    this.Start(printer).BeginOutputReadLine();

    for (var waited = Stopwatch.StartNew(); !IsListening(port); Thread.Sleep(100))
    {
      if (waited.Elapsed > TimeSpan.FromSeconds(30))
      {
        this.Dispose();
        throw new InvalidOperationException("ippeveprinter did not start.");
      }
    }
  }

  public Uri PrinterUri { get; }

  /// <summary>Where ippeveprinter keeps each job's document.</summary>
  public DirectoryInfo Spool { get; }

  public void Dispose()
  {
    foreach (var process in Enumerable.Reverse(this.processes))
    {
      if (!process.HasExited)
      {
        process.Kill();
        process.WaitForExit();
      }
      process.Dispose();
    }
    this.folder.Delete(recursive: true);
  }

  private Process Start(ProcessStartInfo start)
  {
    start.RedirectStandardOutput = true;
    start.RedirectStandardError = true;
    this.processes.Add(Process.Start(start)!);
    this.processes[^1].BeginErrorReadLine();
    return this.processes[^1];
  }

  private static bool IsListening(int port)
  {
    try
    {
      using var client = new TcpClient();
      client.Connect("localhost", port);
      return true;
    }
    catch (SocketException)
    {
      return false;
    }
  }
}
