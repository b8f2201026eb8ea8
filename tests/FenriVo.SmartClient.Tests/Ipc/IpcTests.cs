/*
 * Checks the updater daemon's request-response contract over a Unix socket through DaemonEndpoint,
 * and checks RequestSerializer's rules on its own. Requests are serialized with RequestSerializer
 * and sent as strings, and the answer string is deserialized back. The endpoint keeps the
 * parameters it received so the tests can inspect them.
 */
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Models;
using Newtonsoft.Json;
using Xunit;

namespace FenriVo.SmartClient.Tests.Ipc;

public sealed class IpcTests
{
  [Fact]
  public async Task UnattendedUpdateRequest_IsAnsweredOverTheUnixSocket()
  {
    await using var daemon = new DaemonEndpoint();

    var answer = await daemon.SendAsync(RequestSerializer.SerializeRequest<UnattendedUpdateParameters, Response>(new UnattendedUpdateParameters(true, "abc=")));

    Assert.Equal(Status.Success, RequestSerializer.DeserializeResponse(answer)?.Status);
    var received = Assert.Single(daemon.Received);
    Assert.True(received.RelaunchAfterUpdate);
    Assert.Equal("abc=", received.Sha256);
  }

  [Fact]
  public async Task ActionTheReceiverDoesNotKnow_GetsNoAnswer_AndTheReceiverKeepsServing()
  {
    await using var daemon = new DaemonEndpoint();
    var log = new LogParameters(new LogSource("UpdaterDaemon"), LogLevel.Info, DateTimeOffset.Now, "hello");

    var answer = await daemon.SendAsync(RequestSerializer.SerializeRequest<LogParameters, Response>(log));

    // An action the receiver does not handle gets an empty answer, which deserializes to null. The
    // follow-up request shows the same endpoint still serves.
    Assert.Equal(string.Empty, answer.Value);
    Assert.Null(RequestSerializer.DeserializeResponse(answer));
    var next = await daemon.SendAsync(RequestSerializer.SerializeRequest<UnattendedUpdateParameters, Response>(new UnattendedUpdateParameters(false, "abc=")));
    Assert.Equal(Status.Success, RequestSerializer.DeserializeResponse(next)?.Status);
  }

  [Fact]
  public void RequestSerializer_RefusesRequestsItCannotMap()
  {
    // Three refusals. An unknown action gives null. A known action whose parameters carry only
    // RelaunchAfterUpdate throws JsonSerializationException. Parameters the serializer cannot map
    // throw ArgumentException when serialized.
    Assert.Null(RequestSerializer.DeserializeRequest(new RequestString("""{"Action":"Reboot","Parameters":{}}"""), typeof(UnattendedUpdateParameters)));
    Assert.Throws<JsonSerializationException>(() => RequestSerializer.DeserializeRequest(
      new RequestString("""{"Action":"UnattendedUpdate","Parameters":{"RelaunchAfterUpdate":true}}"""), typeof(UnattendedUpdateParameters)));
    Assert.Throws<ArgumentException>(() => RequestSerializer.SerializeRequest<UnannotatedParameters, Response>(new UnannotatedParameters()));
  }

  /// <summary>
  /// Derives from RequestParameters and adds nothing, which gives the serializer a type it cannot
  /// map.
  /// </summary>
  private sealed class UnannotatedParameters : RequestParameters
  {
  }
}
