/*
 * Runs a long-lived socket listener that accepts serialized requests. For an unattended-update
 * request it checks the package file's SHA-256 against the requested hash, then runs the macOS
 * installer on that package. ListenAsync wires the Receiver to three callbacks: OnSocketReadyAsync
 * opens up the socket file's permissions, OnLogAsync forwards receiver logs, and OnReceiveAsync
 * deserializes, dispatches through HandleRequestAsync and serializes the reply. An accepted update
 * is answered at once and run later on a background task, which may end by sending a relaunch
 * request through the shared launchAgentSender.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using Foundation;
using FenriVo.SmartClient.InterProcessCommunication.Logging;
using FenriVo.SmartClient.InterProcessCommunication.PostUpdateLaunchAgent.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;
using Constants = FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Constants;
using FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Models;

namespace FenriVo.SmartClient.UpdaterDaemon;

internal sealed class MessageReceiver(Logger logger, CancellationToken cancellationToken)
{
    /// <summary>
    /// Created once and reused for relaunch requests; it targets the post-update agent's socket,
    /// not this daemon's own socket.
    /// </summary>
    private readonly Sender launchAgentSender = new(InterProcessCommunication.PostUpdateLaunchAgent.Constants.SocketPath, cancellationToken);
        
    public async Task ListenAsync()
    {
        await logger.InfoAsync($"Starting listener at {InterProcessCommunication.UpdaterDaemon.Constants.SocketPath.Value}");

        // Disposed asynchronously when ListenAsync returns, which happens only after cancellation,
        // so the socket stays open for the whole wait below.
        await using var receiver = new Receiver(
            InterProcessCommunication.UpdaterDaemon.Constants.SocketPath,
            OnSocketReadyAsync,
            OnReceiveAsync,
            OnLogAsync,
            cancellationToken);

        await logger.InfoAsync($"Started listener at {InterProcessCommunication.UpdaterDaemon.Constants.SocketPath.Value}");

        try
        {
            // Keeps the listener alive; requests are handled by the callbacks while this waits.
            await Task.Delay(Timeout.Infinite, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Expected when cancellation token is cancelled.
        }
            
        await logger.InfoAsync($"Completing listener at {InterProcessCommunication.UpdaterDaemon.Constants.SocketPath.Value}");
    }

    /// <summary>
    /// Hashes the whole package as a stream and returns the digest as Base64 text, so requests must
    /// send their Sha256 in the same Base64 form; returns null when the file does not exist.
    /// </summary>
    private static string? GetFileSha256Hash()
    {
        FileInfo packageFile = new("/Volumes/SmartClientMac/SmartClientForMac.pkg");

        if (!packageFile.Exists) return null;

        using FileStream inputStream = packageFile.OpenRead();
        using SHA256 sha256 = SHA256.Create();

        return Convert.ToBase64String(sha256.ComputeHash(inputStream));
    }

    private async Task OnSocketReadyAsync()
    {
        await logger.InfoAsync("Setting socket file attributes.");

        // 511 is octal 0777, giving read, write and execute to owner, group and others on the
        // socket file, so processes running as other users can connect.
        NSFileAttributes fileAttributes = new()
        {
            PosixPermissions = 511
        };

        using NSFileManager fileManager = new();

        if (fileManager.SetAttributes(fileAttributes, Constants.SocketPath.Value, out NSError? error))
        {
            await logger.InfoAsync("Socket file attributes set successfully.");
        }
        else
        {
            await logger.ErrorAsync($"Setting socket file attributes failed: {error.Description}");
        }

        // On success error may be null, hence the null-conditional dispose.
        error?.Dispose();
    }

    private async Task OnLogAsync(string logMessage)
    {
        await logger.InfoAsync(logMessage);
    }
        
    private async Task<ResponseString> OnReceiveAsync(RequestString requestString)
    {
        await logger.InfoAsync("Handling received request.");

        // Only UnattendedUpdateParameters is registered as a parameter type, so any other payload
        // cannot be matched by HandleRequestAsync and ends in a failure response.
        Request request = RequestSerializer.DeserializeRequest(requestString, new[] { typeof(UnattendedUpdateParameters) });

        Response response = await HandleRequestAsync(request);

        return RequestSerializer.SerializeResponse(response);
    }

    private async Task<Response> HandleRequestAsync(Request request)
    {
        if (request is null)
        {
            await logger.ErrorAsync("Unable to deserialize request.");
            return new(Status.Failure, "Unable to deserialize request.");
        }

        // Matches only an update request whose parameters deserialized to a non-null object; that
        // type with null parameters falls through to the failure below.
        if (request is Request<UnattendedUpdateParameters, Response>
            { Parameters: not null } unattendedUpdateRequest)
        {
            return await StartUnattendedUpdateAsync(unattendedUpdateRequest.Parameters);
        }
        
        await logger.ErrorAsync($"Cannot process action of type {request.Action:G} or parameters were invalid.");
        return new(Status.Failure, $"Cannot process action of type {request.Action:G} or parameters were invalid.");
    }
        
    private async Task<Response> StartUnattendedUpdateAsync(UnattendedUpdateParameters requestParameters)
    {
        await logger.InfoAsync("Starting unattended update.");

        string? fileHash = GetFileSha256Hash();
        
        // Plain string equality on Base64 text, so case and padding must match exactly; a missing
        // package gives null here, which only a null Sha256 equals.
        if (requestParameters.Sha256 != fileHash)
        {
            await logger.ErrorAsync($"File hash does not match: {fileHash} vs. {requestParameters.Sha256}.");
            return new(Status.Failure, "File hash does not match.");
        }

        // Start a new task that deliberately isn't awaited since we want the update process to take place
        // after this request has been handled.
        Task.Run(() => StartUnattendedUpdateInternalAsync(requestParameters.RelaunchAfterUpdate), cancellationToken);

        await logger.InfoAsync("Accepted unattended update request.");
        // Success means only that the update was scheduled; the installer's outcome is logged
        // later and never reported to this caller.
        return new(Status.Success, null);
    }

    private async Task StartUnattendedUpdateInternalAsync(bool relaunchAfterUpdate)
    {
        // Wait a bit to ensure the waiting process won't kill this process.
        await Task.Delay(30000, cancellationToken);
            
        // Runs the installer on the same package path that was hashed, with the root volume as
        // target.
        ProcessStartInfo updaterProcessStartInfo = new()
        {
            WindowStyle = ProcessWindowStyle.Normal,
            CreateNoWindow = false,
            UseShellExecute = false,
            ErrorDialog = false,
            RedirectStandardError = false,

            FileName = "/usr/sbin/installer",
            Arguments = $"-pkg /Volumes/SmartClientMac/SmartClientForMac.pkg -target /"
        };

        Process? updaterProcess = Process.Start(updaterProcessStartInfo);

        // If Process.Start returns null, nothing is logged and no relaunch request is sent.
        if (updaterProcess is not null)
        {
            await logger.InfoAsync("Update started.");
            await updaterProcess!.WaitForExitAsync(cancellationToken);

            // The exit code is only logged; the relaunch request below is sent whether the
            // installer succeeded or not.
            await logger.InfoAsync($"Update completed with exit code: {updaterProcess.ExitCode}");

            if (relaunchAfterUpdate)
            {
                // Ask the post-update agent to start the Mac app.
                await logger.InfoAsync("Sending relaunch request.");
                await launchAgentSender.SendAsync(RequestSerializer.SerializeRequest<RelaunchAfterUpdateParameters, Response>(
                    new RelaunchAfterUpdateParameters(true)));
            }
        }
    }
}
