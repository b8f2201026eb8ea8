/*
 * Represents one diagnostics file on disk that can be copied to a chosen place or uploaded to blob
 * storage, and that is deleted when disposed. Both operations log any exception and return false
 * instead of throwing, apart from the argument checks. An upload first asks the authenticated
 * server for a container URL and a shared access signature, then passes the assembled URL and the
 * file to the blob storage server. The cancellation token is fixed at construction and used for
 * both network calls.
 */
namespace FenriVo.SmartClient.Shared.Logic.Diagnostics.Internal;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.Utility.System;

internal sealed class DiagnosticsFile : ManagedResource, IDiagnosticsFile
{
    private readonly FileInfo file;
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
    private readonly IBlobStorageServer blobStorageServer;
    private readonly CancellationToken cancellationToken;
    private readonly ILogger logger;

    public DiagnosticsFile(FileInfo file, IUniflowOnlineAuthenticatedServer uniflowOnlineServer, IBlobStorageServer blobStorageServer, CancellationToken cancellationToken, ILogger logger)
    {
        ObjectExtensions.ThrowIfNull(file);
        ObjectExtensions.ThrowIfNull(uniflowOnlineServer);
        ObjectExtensions.ThrowIfNull(blobStorageServer);
        ObjectExtensions.ThrowIfNull(logger);

        this.file = file;
        this.uniflowOnlineServer = uniflowOnlineServer;
        this.blobStorageServer = blobStorageServer;
        this.cancellationToken = cancellationToken;
        this.logger = logger;
    }

    public string DefaultExtension => this.file.Extension;

    public string DefaultFileName => Path.GetFileNameWithoutExtension(this.file.Name);

    public bool TrySave(FileInfo targetFile)
    {
        ObjectExtensions.ThrowIfNull(targetFile);

        try
        {
            // CopyTo without the overwrite flag fails on an existing target, so an old file there
            // is removed first.
            if (targetFile.Exists)
            {
                targetFile.Delete();
            }

            this.file.CopyTo(targetFile.FullName);
            return true;
        }
        catch (Exception ex)
        {
            this.logger.Error(ex, $"Error in SaveDiagnostics: {ex.Message}");
            return false;
        }
    }

    public async Task<bool> TrySendAsync(string fileId)
    {
        StringExtensions.ThrowIfNullOrWhiteSpace(fileId);

        try
        {
            var blobInformationResponse = await this.uniflowOnlineServer.SendDiagnosticsUploadInformationRequestAsync(this.cancellationToken);
            var fileName = fileId + this.file.Extension;
            // The parts are joined with no separator added: container URL, then for example
            // "id.zip", then the signature, so any slash or query marker must already be part of
            // the returned values.
            var url = new Uri(blobInformationResponse.BlobContainerUrl + fileName + blobInformationResponse.SharedAccessSignature);
            await this.blobStorageServer.UploadDiagnosticsFileAsync(url, this.file, this.cancellationToken);
            return true;
        }
        catch (Exception ex)
        {
            this.logger.Error(ex, $"Error in SendDiagnostics: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Only the file itself is removed; whoever holds the instance decides when that happens by
    /// disposing it.
    /// </summary>
    protected override void DisposeManaged()
    {
        this.file.Delete();
    }
}
