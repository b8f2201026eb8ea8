/*
 * Serves requests on a Unix domain socket in a background task that the constructor starts. The
 * task removes any leftover socket file, binds, signals readiness, and then loops, posting one
 * accept at a time. Each accepted connection is read as one request, answered through
 * onReceiveAsync, and closed. The loop waits on connectEvent, which the accept callback sets once
 * a connection is taken and which DisposeAsync sets to wake the loop. The socket file is deleted
 * again when the task ends.
 */
using System.Net.Sockets;
using FenriVo.SmartClient.InterProcessCommunication.Internal;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.Utility.System.Threading;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

public sealed class Receiver : IAsyncDisposable
{
    private readonly Task acceptTask;
    private readonly Func<string, Task> writeLogAsync;

    /// <summary>
    /// Wakes the accept loop; it resets automatically, so each Set releases a single wait.
    /// </summary>
    private readonly AutoResetEvent connectEvent = new(false);

    public Receiver(SocketPath socketPath, Func<Task> onSocketReadyAsync, Func<RequestString, Task<ResponseString>> onReceiveAsync, Func<string, Task> writeLogAsync, CancellationToken cancellationToken)
    {
        this.writeLogAsync = writeLogAsync;

        this.acceptTask = Task.Run(() => this.ReceiveAsync(socketPath, onSocketReadyAsync, onReceiveAsync, cancellationToken), cancellationToken);
    }

    public async ValueTask DisposeAsync()
    {
        this.connectEvent.Set(); // This way ReceiveAsync() no longer waits for a connection.

        try
        {
            await this.acceptTask;
        }
        catch (Exception)
        {
            // Task was to be shutdown by cancellation - no need to log this.
        }
    }

    private async Task ReceiveAsync(SocketPath socketPath, Func<Task> onSocketReadyAsync, Func<RequestString, Task<ResponseString>> onReceiveAsync, CancellationToken cancellationToken)
    {
        try
        {
            // Binding a Unix socket fails when its path already exists, so any leftover file is
            // removed first.
            if (File.Exists(socketPath.Value))
            {
                await this.writeLogAsync($"Deleting {socketPath.Value}");

                File.Delete(socketPath.Value);

                await this.writeLogAsync($"Deleted {socketPath.Value}");
            }

            using var sockAccept = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP);

            await this.writeLogAsync($"Creating UnixEndpoint {socketPath.Value}");

            var endPoint = new PortedUnixEndPoint(socketPath.Value);

            await this.writeLogAsync($"Created UnixEndpoint {socketPath.Value}");

            var callback = new AsyncCallback(result =>
            {
                WithoutSynchronizationContext.AwaitSynchronously(() => this.writeLogAsync("Callback triggered for request."));

                try
                {
                    Socket s = result.AsyncState as Socket ?? throw new InvalidOperationException();
                    RequestString request;

                    using (Socket sAccepted = s.EndAccept(result))
                    {
                        // Set right after the accept, so the loop can post the next accept while
                        // this request is still being handled.
                        this.connectEvent.Set();

                        using var networkStream = new NetworkStream(sAccepted, true);

                        request = new RequestString(networkStream.ReadString(cancellationToken));

                        // The handler runs synchronously on the callback thread, and its response
                        // is written back before the connection is disposed.
                        ResponseString response = WithoutSynchronizationContext.AwaitSynchronously(() => onReceiveAsync(request));

                        networkStream.WriteString(response.Value);
                    }
                }
                catch (Exception ex)
                {
                    // Errors while handling a request are logged and not rethrown.
                    WithoutSynchronizationContext.AwaitSynchronously(() => this.writeLogAsync($"Callback failed for request: {ex.Message}"));
                }
            });

            await this.writeLogAsync($"Binding UnixEndpoint {socketPath.Value}");

            sockAccept.Bind(endPoint);

            await this.writeLogAsync($"Bound UnixEndpoint {socketPath.Value}");

            // The socket file exists when this runs. Listen follows, with a backlog of one pending
            // connection.
            await onSocketReadyAsync();
            sockAccept.Listen(1);

            // Cancellation is checked only after connectEvent fires, so a cancelled loop exits on
            // the next accept or on DisposeAsync.
            while (!cancellationToken.IsCancellationRequested)
            {
                this.connectEvent.Reset();

                sockAccept.BeginAccept(callback, sockAccept);

                this.connectEvent.WaitOne();
            }

            await this.writeLogAsync("Cancellation initiated.");
        }
        catch (Exception ex)
        {
            // The exception is logged and then rethrown to fault acceptTask, and DisposeAsync
            // swallows it.
            await this.writeLogAsync($"Exception of type {ex.GetType()}: {ex.Message}");

            throw;
        }
        finally 
        {
            if (File.Exists(socketPath.Value))
            {
                await this.writeLogAsync($"Deleting {socketPath.Value}");

                File.Delete(socketPath.Value);

                await this.writeLogAsync($"Deleted {socketPath.Value}");
            }
        }
    }
}
