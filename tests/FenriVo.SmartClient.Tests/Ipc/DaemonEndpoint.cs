using System.Net.Sockets;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;
using FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Models;

namespace FenriVo.SmartClient.Tests.Ipc;

/// <summary>
/// A receiver joined as the updater daemon joins it (deserialize with its one known parameter
/// type, answer with a serialized response), on a socket of its own under the temp folder.
/// </summary>
internal sealed class DaemonEndpoint : IAsyncDisposable
{
  private readonly CancellationTokenSource cancellation = new();
  private readonly Receiver receiver;

  public DaemonEndpoint()
  {
    this.SocketPath = new SocketPath(Path.Combine(Path.GetTempPath(), $"ipc-test-{Guid.NewGuid():N}.sock"));
    this.receiver = new Receiver(this.SocketPath, () => Task.CompletedTask, this.OnReceiveAsync, _ => Task.CompletedTask, this.cancellation.Token);
  }

  public SocketPath SocketPath { get; }

  public List<UnattendedUpdateParameters> Received { get; } = [];

  private Task<ResponseString> OnReceiveAsync(RequestString requestString)
  {
    var request = RequestSerializer.DeserializeRequest(requestString, typeof(UnattendedUpdateParameters));
    if (request is Request<UnattendedUpdateParameters, Response> { Parameters: not null } update)
    {
      this.Received.Add(update.Parameters);
      return Task.FromResult(RequestSerializer.SerializeResponse(new Response(Status.Success)));
    }

    return Task.FromResult(RequestSerializer.SerializeResponse(new Response(Status.Declined, "Unable to deserialize request.")));
  }

  /// <summary>
  /// The receiver binds, reports ready, then listens: a connect right after start may be refused.
  /// </summary>
  public async Task<ResponseString> SendAsync(RequestString request)
  {
    var sender = new Sender(this.SocketPath, CancellationToken.None);
    for (var attempt = 1; ; attempt++)
    {
      try
      {
        return await sender.SendAsync(request);
      }
      catch (SocketException) when (attempt < 100)
      {
        await Task.Delay(20);
      }
    }
  }

  public async ValueTask DisposeAsync()
  {
    await this.cancellation.CancelAsync();
    await this.receiver.DisposeAsync();
    this.cancellation.Dispose();
  }
}
