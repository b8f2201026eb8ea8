using System.Net.Sockets;
using FenriVo.SmartClient.InterProcessCommunication.Logging;
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

namespace FenriVo.SmartClient.Tests.Helpers;

/// <summary>
/// Runs a helper program's message receiver as its Main does (a logger of its log source, one
/// cancellation for both) on the program's own socket path; disposing cancels it, which removes
/// the socket.
/// </summary>
internal sealed class HelperProgram : IAsyncDisposable
{
  private readonly CancellationTokenSource cancellation = new();
  private readonly SocketPath socketPath;
  private readonly Task listening;

  public HelperProgram(LogSource logSource, SocketPath socketPath, Func<Logger, CancellationToken, Task> listenAsync)
  {
    this.socketPath = socketPath;
    this.listening = listenAsync(new Logger(logSource, this.cancellation.Token), this.cancellation.Token);
  }

  /// <summary>
  /// The receiver binds, reports ready, then listens: a connect right after start may be refused.
  /// </summary>
  public async Task<Response> SendAsync<TParameters>(TParameters parameters)
    where TParameters : RequestParameters
  {
    var request = RequestSerializer.SerializeRequest<TParameters, Response>(parameters);
    var sender = new Sender(this.socketPath, CancellationToken.None);
    for (var attempt = 1; ; attempt++)
    {
      try
      {
        return RequestSerializer.DeserializeResponse(await sender.SendAsync(request));
      }
      catch (SocketException) when (attempt < 250)
      {
        await Task.Delay(20);
      }
    }
  }

  public async ValueTask DisposeAsync()
  {
    await this.cancellation.CancelAsync();
    await this.listening;
    this.cancellation.Dispose();
  }
}
