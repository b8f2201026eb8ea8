using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using Xunit;

namespace FenriVo.SmartClient.Tests.Connect;

/// <summary>
/// The cloud stand-in on https://localhost:443, where the client looks for its management server:
/// one already listening there is used as it is; otherwise its build output is started with a
/// temporary data folder and stopped at the end. The client accepts its certificate because
/// stubs/setup made this machine trust it.
/// </summary>
public sealed class CloudStandIn : IDisposable
{
  private readonly StringBuilder output = new();
  private readonly Process process;
  private readonly DirectoryInfo dataFolder;

  public CloudStandIn()
  {
    StartupConfiguration.ConfigureOnStartup();
    if (IsListening())
    {
      return;
    }

    // tests/<project>/bin/<configuration>/<framework>/ → the repository and the same configuration.
    var framework = new DirectoryInfo(AppContext.BaseDirectory);
    string repository = Path.GetFullPath(Path.Combine(framework.FullName, "../../../../.."));
    string dll = Path.Combine(repository, "stubs/CloudServer/bin", framework.Parent!.Name, framework.Name, "CloudServer.dll");
    this.dataFolder = Directory.CreateTempSubdirectory("cloudserver-test-");
    this.process = Process.Start(new ProcessStartInfo("dotnet", [dll, "--data=" + this.dataFolder.FullName])
    {
      RedirectStandardOutput = true,
      RedirectStandardError = true,
    })!;
    DataReceivedEventHandler keep = (_, line) => { lock (this.output) { this.output.AppendLine(line.Data); } };
    this.process.OutputDataReceived += keep;
    this.process.ErrorDataReceived += keep;
    this.process.BeginOutputReadLine();
    this.process.BeginErrorReadLine();

    var waited = Stopwatch.StartNew();
    while (!IsListening())
    {
      if (this.process.HasExited || waited.Elapsed > TimeSpan.FromSeconds(60))
      {
        this.Dispose();
        throw new InvalidOperationException($"The cloud stand-in {dll} did not start:\n{this.output}");
      }
      Thread.Sleep(200);
    }
  }

  /// <summary>
  /// Signs in on the login page the client points to, as a user would, and returns the
  /// authentication data the page hands to the app ("code=...&amp;state=...").
  /// </summary>
  public static async Task<string> SignInAsync(Uri loginUrl, string state, string userName)
  {
    using var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true };
    using var client = new HttpClient(handler);
    using var response = await client.PostAsync(loginUrl.GetLeftPart(UriPartial.Path),
      new FormUrlEncodedContent(new Dictionary<string, string> { ["state"] = state, ["username"] = userName }));
    response.EnsureSuccessStatusCode();
    var page = await response.Content.ReadAsStringAsync();
    var data = Regex.Match(page, "<pre id=\"authenticationData\">([^<]*)</pre>");
    Assert.True(data.Success, page);
    return WebUtility.HtmlDecode(data.Groups[1].Value);
  }

  public void Dispose()
  {
    if (this.process is not null && !this.process.HasExited)
    {
      this.process.Kill(entireProcessTree: true);
      this.process.WaitForExit();
    }
    this.process?.Dispose();
    this.dataFolder?.Delete(recursive: true);
  }

  private static bool IsListening()
  {
    try
    {
      using var client = new TcpClient();
      client.Connect("localhost", 443);
      return true;
    }
    catch (SocketException)
    {
      return false;
    }
  }
}
