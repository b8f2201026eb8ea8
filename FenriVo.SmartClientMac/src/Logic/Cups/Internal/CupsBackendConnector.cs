/*
 * Listens on a per-user Unix domain socket for requests from the print system's backend. Each
 * received string goes to the request handler, and the handler's result is wrapped in a completed
 * task for the receiver. StartReceiverAsync first runs `id -u` to learn the numeric user id and
 * builds the socket path from it. It then creates the receiver and waits until the token is
 * cancelled, disposing the receiver on the way out. Cancellation is the normal way to stop, so it
 * is logged instead of rethrown.
 */
using System.Diagnostics;
using NLog;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

internal sealed class CupsBackendConnector : ICupsBackendConnector
{
  /// <summary>
  /// Filled with the numeric user id, so user 501 gets /private/tmp/mom_501.sock and each user has
  /// a separate socket.
  /// </summary>
  private static readonly string UdsSocketPathFormat = Path.Combine("/private/tmp", "mom_{0}.sock");
  private readonly ICupsRequestHandler cupsRequestHandler;
  private readonly ILogger logger;

  public CupsBackendConnector(ICupsRequestHandler cupsRequestHandler, ILogger logger)
  {
    cupsRequestHandler.ThrowIfNull(nameof(cupsRequestHandler));
    logger.ThrowIfNull(nameof(logger));

    this.cupsRequestHandler = cupsRequestHandler;
    this.logger = logger;
  }

  public async Task StartReceiverAsync(CancellationToken cancellationToken)
  {
    try
    {
      // A cancellation while waiting for `id` also ends in the OperationCanceledException catch
      // below; a parse failure is not caught here.
      int userId = await this.GetUserIdAsync(cancellationToken);
      var path = new SocketPath(string.Format(UdsSocketPathFormat, userId));
      this.logger.Debug("Starting CUPS backend connector...");
      var receiver = new Receiver(path, () => Task.CompletedTask, str => Task.FromResult(this.cupsRequestHandler.HandleRequest(str)), _ => Task.CompletedTask, cancellationToken);
      try
      {
        // Keeps the method alive until cancellation; the delay then throws
        // OperationCanceledException, the finally disposes the receiver, and the outer catch logs
        // the stop.
        await Task.Delay(Timeout.Infinite, cancellationToken);
      }
      finally
      {
        await receiver.DisposeAsync();
      }
    }
    catch (OperationCanceledException)
    {
      this.logger.Debug("CUPS backend connector stopped successfully.");
    }
  }

  private async Task<int> GetUserIdAsync(CancellationToken cancellationToken)
  {
    var process = new Process
    {
      StartInfo = new("/usr/bin/id", "-u")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true
      }
    };
    process.Start();
    await process.WaitForExitAsync(cancellationToken);
    using var reader = process.StandardOutput;

    // The output of `id -u` ends with a newline, which int.Parse accepts as trailing whitespace;
    // non-numeric output throws FormatException.
    return int.Parse(await reader.ReadToEndAsync(cancellationToken));
  }
}
