/*
 * Uploads a local file to a given URL, for public print jobs, diagnostics and zero-trust print
 * jobs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IBlobStorageServer
{
    /// <summary>
    /// Only the public print job upload takes a header dictionary, so any extra request headers
    /// must come from the caller.
    /// </summary>
    Task UploadPublicPrintJobAsync(
        Uri uploadUrl,
        IReadOnlyDictionary<string,string> headers,
        FileInfo file,
        CancellationToken cancellationToken);

    Task UploadDiagnosticsFileAsync(Uri uploadUrl, FileInfo file, CancellationToken cancellationToken);
    Task UploadZeroTrustPrintJobAsync(Uri uploadUrl, FileInfo file, CancellationToken cancellationToken);
}
