namespace FenriVo.SmartClient.Data.Remote.Abstraction
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;

    /// <summary>
    /// Wrapper for UniFLOW Online blob storage server API
    /// </summary>
    [PublicAPI("Wrapper for UniFLOW Online blob storage server API")]
    public interface IBlobStorageServer
    {
        /// <summary>
        /// Uploads the zip containing all available logging files and the versions file
        /// </summary>
        Task UploadDiagnosticsFileAsync(Uri uploadUrl, FileInfo file, CancellationToken cancellationToken);

        /// <summary>
        /// Uploads the zero trust job to the cloud device server with the given upload url and the required http headers
        /// </summary>
        Task UploadZeroTrustPrintJobAsync(Uri uploadUrl, FileInfo file, CancellationToken cancellationToken);
    }
}
