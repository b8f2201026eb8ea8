/*
 * Drives AccountingUploadManager with fakes for the server, peer authorization and name services,
 * and with the app's own SystemConfiguration rooted in a temporary folder. After a job is added,
 * the manager's loop stores it and uploads it. The fake server captures the first upload request
 * through a TaskCompletionSource, and the test checks it field by field and again as the app's
 * JSON formatter writes it. WaitUntilAsync, also used by other test classes, then polls until the
 * stored record is gone, and Dispose deletes the temporary folder.
 */
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;
using PrintJobInfo = FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.PrintJobInfo;
using FenriVo.SmartClientMac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Xunit;

namespace FenriVo.SmartClient.Tests.PrintSystem;

// AccountingUploadManager turns an analysed job into the request it keeps on disk and uploads
// (the JSON shape itself is WireFormatTests' concern).
public sealed class AccountingUploadTests : IDisposable
{
  /// <summary>
  /// A fixed user id that the fake peer service returns, so the request's UserId can be compared
  /// with it.
  /// </summary>
  private static readonly Guid UserId = Guid.Parse("0b7d4c1e-6a2f-4e59-8d31-5f0c9a7e2b44");
  private readonly DirectoryInfo local = Directory.CreateTempSubdirectory("accounting-test-");

  public void Dispose() => this.local.Delete(true);

  [Fact]
  public async Task AnalysedJob_IsUploadedWithItsTimeJobUserAndServiceDetails()
  {
    // TrySetResult ignores any later upload attempts by the loop, where SetResult would throw
    // inside the fake.
    var uploaded = new TaskCompletionSource<AccountingUploadRequest>();
    // A call to any server member other than the upload request fails the assertion inside the
    // fake.
    var server = Fake<IUniflowOnlineAuthenticatedServer>.Of((member, args) =>
    {
      Assert.Equal("SendAccountingDataUploadRequestAsync", member);
      uploaded.TrySetResult((AccountingUploadRequest)args[0]);
      return Task.FromResult(JsonConvert.DeserializeObject<AccountingDataUploadResponse>($$"""{"Id":"{{Guid.NewGuid()}}"}"""));
    });
    // Both fakes return null for every member they do not handle.
    var peer = Fake<IPeerAuthorizationService>.Of((member, _) => member == "GetUserIdAsync" ? Task.FromResult(UserId) : null);
    // Property reads reach the fake as getter names such as "get_UserName".
    var names = Fake<INameService>.Of((member, _) => member switch { "get_UserName" => "alice", "get_HostName" => "mac-1", _ => null });
    var configuration = SystemConfiguration(this.local);

    // The analysis as the print library reports it for a job with two services used.
    var analysis = JsonConvert.DeserializeObject<AnalysisResult>("""
      {"Copies":1,"Pages":3,"ResultContainer":{"ServicesUsage":[{"ServiceCode":1,"Cardinality":3},{"ServiceCode":17,"Cardinality":2}]},
       "SizeName":"A4","Colored":true,"FinishingOptions":"0x0000000000000004"}
      """);
    // Utc kind makes ToFileTimeUtc below convert this exact instant with no local offset applied.
    var printed = new DateTime(2024, 3, 1, 12, 30, 15, DateTimeKind.Utc);
    var job = new PrintJobInfo
    {
      GlobalId = GlobalPrintJobId.Generate(), Id = new PrintJobId(42), Name = "report.pdf", Time = printed,
      PrinterName = "SmartClient Queue", AnalysisResult = analysis,
    };

    // The manager is disposed only at the end of the block, after the wait for the file to be
    // removed, so its loop keeps running while the test waits.
    using (var manager = new AccountingUploadManager(configuration, server, peer, names, LogManager.CreateNullLogger()))
    {
      await manager.AddAsync(job);
      var request = await uploaded.Task.WaitAsync(TimeSpan.FromSeconds(20)); // the loop looks every 5 s

      Assert.Equal(printed, request.PrintedTime);
      // One tuple comparison checks six fields at once. The job id is written 42u to match the
      // request's unsigned PrintJobId.
      Assert.Equal(("SmartClient Queue", "report.pdf", 42u, UserId, "alice", "mac-1"),
        (request.JobInfo.PrinterName, request.JobInfo.PrintJobName, request.JobInfo.PrintJobId, request.JobInfo.UserId, request.JobInfo.UserName, request.JobInfo.HostName));
      Assert.Null(request.JobInfo.PrinterId); // no device yet: no printer id is sent

      // As the HTTP layer writes it: a FILETIME number and the analysis' services, numbered.
      var json = JObject.Parse(await new System.Net.Http.ObjectContent<AccountingUploadRequest>(
        request, MediaTypeConfigurations.JsonMediaTypeConfiguration.RequestFormatter).ReadAsStringAsync());
      // The JSON carries the printed time as the FILETIME count of printed, not as a date string.
      Assert.Equal(printed.ToFileTimeUtc(), json["PrintedTime"].Value<long>());
      // DeepEquals ignores property order. The service list becomes a Details count plus one
      // numbered DetailN object per service.
      Assert.True(JToken.DeepEquals(
        JObject.Parse("""{"Details":2,"Detail0":{"ServiceCode":1,"Cardinality":3},"Detail1":{"ServiceCode":17,"Cardinality":2}}"""),
        json["CDocumentServiceDetails"]));
      // A null PrinterId is left out of the JSON entirely rather than written as null.
      Assert.False(json["JobInfo"].Value<JObject>().ContainsKey("PrinterID"));

      // The record on disk is removed once uploaded.
      await WaitUntilAsync(() => !configuration.LocalUploadFolder.EnumerateFiles().Any());
    }
  }

  // The app's own ISystemConfiguration (FenriVo.SmartClientMac), with its local folder in a temporary folder.
  internal static ISystemConfiguration SystemConfiguration(DirectoryInfo local) =>
    (ISystemConfiguration)Activator.CreateInstance(
      typeof(AppDelegate).Assembly.GetType("FenriVo.SmartClientMac.Logic.Configuration.Internal.SystemConfiguration", true),
      new DirectoryInfo("/etc/smartclient"), local);

  /// <summary>
  /// Polls every 100 ms and fails with "timed out" once the deadline passes. With the default of 20
  /// s, that is at most about 200 checks.
  /// </summary>
  internal static async Task WaitUntilAsync(Func<bool> condition, int seconds = 20)
  {
    // The condition is checked first on each pass, so a condition that already holds returns at
    // once, and the deadline is checked only while it is false.
    for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition(); await Task.Delay(100))
      Assert.True(DateTime.UtcNow < end, "timed out");
  }
}
