/*
 * Wraps a temporary diagnostics file that callers can copy to a chosen path or upload, and deletes
 * it on disposal. An upload first asks the authenticated server for a blob container URL and a
 * shared access signature, then passes the composed URI and the file to the blob storage server.
 * Both calls use the cancellation token given at construction.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Logic.Implementation
{
    /// <summary>
    /// Represents a file that is used for storing diagnostics information.
    /// </summary>
    internal sealed class DiagnosticsFile : ManagedResource, IDiagnosticsFile
    {
        private readonly FileInfo file;
        public readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
        private readonly IBlobStorageServer blobStorageServer;
        private readonly CancellationToken cancellationToken;
        private readonly ILogger logger;

        public DiagnosticsFile(FileInfo file, IUniflowOnlineAuthenticatedServer uniflowOnlineServer, IBlobStorageServer blobStorageServer, CancellationToken cancellationToken, ILogger logger)
        {
            file.ThrowIfNull(nameof(file));
            uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
            blobStorageServer.ThrowIfNull(nameof(blobStorageServer));
            logger.ThrowIfNull(nameof(logger));

            this.file = file;
            this.uniflowOnlineServer = uniflowOnlineServer;
            this.blobStorageServer = blobStorageServer;
            this.cancellationToken = cancellationToken;
            this.logger = logger;
        }

        /// <summary>
        /// Taken from FileInfo.Extension, so it includes the leading dot, for example ".zip".
        /// </summary>
        public string DefaultExtension => file.Extension;

        /// <summary>
        /// Try to copy the returned file to disk.
        /// </summary>
        public bool TrySave(string filename)
        {
            FileInfo fileObject = new FileInfo(filename);
            try
            {
                // The existing target is removed first because CopyTo without the overwrite flag
                // throws when the destination exists.
                if (fileObject.Exists) fileObject.Delete();

                file.CopyTo(filename);
                return true;
            }
            catch (Exception e)
            {
                // Only the message is logged; callers see just false.
                logger.Error("Error in SaveDiagnostics: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Try to send the returned file to the Blob storage.
        /// </summary>
        public async Task<bool> TrySendAsync(string fileId)
        {
            // This check sits outside the try, so a blank id throws instead of returning false.
            fileId.ThrowIfNullOrWhiteSpace(nameof(fileId));

            try
            {
                var uploadInformation = await uniflowOnlineServer.SendDiagnosticsUploadInformationRequestAsync(cancellationToken);

                var fileName = fileId + file.Extension;
                // No separators are inserted: fileId "abc" with a ".zip" file gives container URL
                // + "abc.zip" + signature, joined exactly as the server returned them.
                var uri = new Uri(uploadInformation.BlobContainerUrl + fileName + uploadInformation.SharedAccessSignature);
                await blobStorageServer.UploadDiagnosticsFileAsync(uri, file, cancellationToken);

                return true;
            }
            catch (Exception e)
            {
                logger.Error("Error in SendDiagnostics: " + e.Message);
                return false;
            }
        }

        protected override void DisposeManaged()
        {
            // After disposal the file is gone, so TrySave and TrySendAsync fall into their catch
            // blocks and return false.
            file.Delete();
        }
    }
}
