/*
 * Tests the IPC request and response path through DaemonEndpoint. A request serialized by
 * RequestSerializer travels over a Unix socket to the endpoint's receiver, whose callback
 * deserializes it as UnattendedUpdateParameters, records the parameters in Received and answers
 * with a serialized Response. Each test builds its own endpoint on a fresh socket path, so no
 * state is shared between tests.
 */
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Models;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Xunit;

namespace FenriVo.SmartClient.Tests.Ipc;

public sealed class IpcTests
{
  [Fact]
  public async Task UnattendedUpdateRequest_IsAnsweredOverTheUnixSocket()
  {
    await using var daemon = new DaemonEndpoint();

    // The relaunch flag and the hash "abc=" are read back from Received below, which shows the
    // parameters arrive unchanged.
    var answer = await daemon.SendAsync(RequestSerializer.SerializeRequest<UnattendedUpdateParameters, Response>(new UnattendedUpdateParameters(true, "abc=")));

    Assert.Equal(Status.Success, RequestSerializer.DeserializeResponse(answer)?.Status);
    // Assert.Single checks that exactly one request reached the callback and returns that request.
    var received = Assert.Single(daemon.Received);
    Assert.True(received.RelaunchAfterUpdate);
    Assert.Equal("abc=", received.Sha256);
  }

  [Fact]
  public async Task ActionTheReceiverDoesNotKnow_GetsNoAnswer_AndTheReceiverKeepsServing()
  {
    await using var daemon = new DaemonEndpoint();
    // A well-formed LogParameters request whose type is not the one the endpoint deserializes.
    var log = new LogParameters(new LogSource("UpdaterDaemon"), LogLevel.Info, DateTimeOffset.Now, "hello");

    var answer = await daemon.SendAsync(RequestSerializer.SerializeRequest<LogParameters, Response>(log));

    // An empty string comes back rather than the endpoint's Declined response, and
    // DeserializeResponse maps that empty answer to null.
    Assert.Equal(string.Empty, answer.Value);
    Assert.Null(RequestSerializer.DeserializeResponse(answer));
    // A second request on the same endpoint still succeeds, so the unknown action did not stop the
    // receiver from accepting connections.
    var next = await daemon.SendAsync(RequestSerializer.SerializeRequest<UnattendedUpdateParameters, Response>(new UnattendedUpdateParameters(false, "abc=")));
    Assert.Equal(Status.Success, RequestSerializer.DeserializeResponse(next)?.Status);
  }

  [Fact]
  public async Task RequestFillingWholeReadBuffers_OrArrivingInPieces_IsReadWhole()
  {
    await using var daemon = new DaemonEndpoint();
    // withoutHash is the serialized length with an empty hash, so Request(length, c) pads the hash
    // with length - withoutHash characters and the whole request is exactly length ASCII bytes. If
    // withoutHash were 90, Request(4096, 'a') would carry 4006 'a's.
    var withoutHash = RequestSerializer.SerializeRequest<UnattendedUpdateParameters, Response>(new UnattendedUpdateParameters(true, "")).Value.Length;
    RequestString Request(int length, char hash) =>
      RequestSerializer.SerializeRequest<UnattendedUpdateParameters, Response>(new UnattendedUpdateParameters(true, new string(hash, length - withoutHash)));

    // Exactly two of the receiver's 2048-byte reads.
    var whole = await daemon.SendAsync(Request(4096, 'a')).WaitAsync(TimeSpan.FromSeconds(20));
    Assert.Equal(Status.Success, RequestSerializer.DeserializeResponse(whole)?.Status);

    // The first bytes, a pause, then the rest.
    using var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
    // A raw socket is used instead of Sender so the test controls when each byte is sent.
    await socket.ConnectAsync(new UnixDomainSocketEndPoint(daemon.SocketPath.Value));
    var bytes = Encoding.UTF8.GetBytes(Request(3000, 'b').Value);
    // The first 100 bytes are followed by a 300 ms pause, so the receiver first sees a fragment
    // and must keep reading instead of parsing it.
    await socket.SendAsync(bytes.AsMemory(0, 100));
    await Task.Delay(300);
    await socket.SendAsync(bytes.AsMemory(100));
    var answer = new List<byte>();
    var buffer = new byte[4096];
    // The loop reads until the receiver closes the connection, when ReceiveAsync returns 0. The 20
    // s WaitAsync stops a hung receiver from blocking the test.
    for (int read; (read = await socket.ReceiveAsync(buffer, SocketFlags.None).WaitAsync(TimeSpan.FromSeconds(20))) > 0;)
      answer.AddRange(buffer.Take(read));

    Assert.Equal(Status.Success, RequestSerializer.DeserializeResponse(new ResponseString(Encoding.UTF8.GetString(answer.ToArray())))?.Status);
    // Both requests are recorded in order with their full hashes, so neither was cut off at a
    // buffer boundary.
    Assert.Equal([new string('a', 4096 - withoutHash), new string('b', 3000 - withoutHash)], daemon.Received.Select(r => r.Sha256));
  }

  [Fact]
  public void RequestSerializer_RefusesRequestsItCannotMap()
  {
    // An Action with no matching parameter type yields null rather than an exception.
    Assert.Null(RequestSerializer.DeserializeRequest(new RequestString("""{"Action":"Reboot","Parameters":{}}"""), typeof(UnattendedUpdateParameters)));
    // A known action whose Parameters lack Sha256 throws instead of being filled with a default.
    Assert.Throws<JsonSerializationException>(() => RequestSerializer.DeserializeRequest(
      new RequestString("""{"Action":"UnattendedUpdate","Parameters":{"RelaunchAfterUpdate":true}}"""), typeof(UnattendedUpdateParameters)));
    // Serializing an empty RequestParameters subclass is refused with ArgumentException.
    Assert.Throws<ArgumentException>(() => RequestSerializer.SerializeRequest<UnannotatedParameters, Response>(new UnannotatedParameters()));
  }

  private sealed class UnannotatedParameters : RequestParameters
  {
  }
}
