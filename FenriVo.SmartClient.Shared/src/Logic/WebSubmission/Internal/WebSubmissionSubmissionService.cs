/*
 * Uploads the document file of an IPP job to a configured web submission server over HTTP POST,
 * then opens that server's job ticket page through the shell. SubmitAsync picks one of two upload
 * paths by configuration. The handshake path takes an upload token, signs an MD5 digest of app id,
 * token and file hash with the configured RSA key, and puts the signature in the query; the plain
 * path sends file type and size instead. Both paths post the file through WebSubmissionStream
 * under one fresh GUID that also identifies the ticket page. Failures inside SubmitAsync reach the
 * caller as IppSubmissionException, and disposal cancels the token shared by all uploads.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Utility.IO;
using FenriVo.Utility.System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace FenriVo.SmartClient.Shared.Logic.WebSubmission.Internal;

/// <summary>
/// Service to submit jobs.
/// </summary>
internal sealed class WebSubmissionSubmissionService : ManagedResource, ISubmissionService
{
    /// <summary>
    /// Paths and query keys for the upload and ticket URLs; the two constants that already contain
    /// "=" are appended to queries verbatim, without escaping.
    /// </summary>
    private const string UploadRequestPath = "/momif/uploadfile.php";
    private const string JobTicketPath = "/default.php";
    private const string MmtypeQueryParameter = "mmtype=login.php";
    private const string FileQueryKey = "file";
    private const string NameQueryKey = "name";
    private const string PagesQueryKey = "pages";
    private const string AppidQueryKey = "appid";
    private const string SigQueryKey = "sig";
    private const string FiletypeQueryParameter = "fileType=2";
    private const string FilesizeQueryKey = "FileSize";

    /// <summary>
    /// One source for the lifetime of the service: every upload passes its token, and
    /// DisposeManaged cancels it, so an upload still in flight, or started afterwards, is
    /// cancelled.
    /// </summary>
    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
    private readonly IHttpService httpService;
    private readonly IWebSubmissionConfiguration webSubmissionConfiguration;
    private readonly ILocalWebSubmissionConfiguration localWebSubmissionConfiguration;
    private readonly IWebSubmissionTokenService webSubmissionTokenService;
    private readonly NLog.ILogger logger;

    /// <summary>
    /// Creates instance of WebSubmissionSubmissionService
    /// </summary>
    /// <param name="httpService">Http service</param>
    /// <param name="webSubmissionConfiguration">uniFLOW Online configuration</param>
    /// <param name="localWebSubmissionConfiguration">Local collaboration uniFLOW Online configuration</param>
    /// <param name="webSubmissionTokenService">Service to retrieve a submission token</param>
    /// <param name="logger">Logger instance</param>
    public WebSubmissionSubmissionService(IHttpService httpService,
        IWebSubmissionConfiguration webSubmissionConfiguration,
        ILocalWebSubmissionConfiguration localWebSubmissionConfiguration, IWebSubmissionTokenService webSubmissionTokenService,
        NLog.ILogger logger)
    {
        httpService.ThrowIfNull(nameof(httpService));
        webSubmissionConfiguration.ThrowIfNull(nameof(webSubmissionConfiguration));
        localWebSubmissionConfiguration.ThrowIfNull(nameof(localWebSubmissionConfiguration));
        webSubmissionTokenService.ThrowIfNull(nameof(webSubmissionTokenService));
        logger.ThrowIfNull(nameof(logger));
        this.httpService = httpService;
        this.webSubmissionConfiguration = webSubmissionConfiguration;
        this.localWebSubmissionConfiguration = localWebSubmissionConfiguration;
        this.webSubmissionTokenService = webSubmissionTokenService;
        this.logger = logger;
    }

    /// <summary>
    /// Uses the job's document file and the language-free job name as upload title; the try covers
    /// both upload paths and the ticket opening.
    /// </summary>
    public async Task SubmitAsync(IJob job)
    {
        /*
         * Strategy:
         * is UseHandshakeProtocol set?
         *   yes -> perform hand shake protocol
         *   no -> submit simple (issue: CPS might reject request if submitted to wrong server)
         */
        try
        {
            var fileinfo = job.Document.File;
            // One new GUID per submission, used in braces ("B" format) as the upload file id, as
            // the optional stream prefix and in the job ticket URL, so the upload and the ticket
            // page refer to the same id.
            var fileId = Guid.NewGuid();
            var name = job.JobName.Value.WithoutLanguage;
            // The page count is always sent as 1, whatever the document holds.
            var pages = 1;
            if(webSubmissionConfiguration.UseHandshakeProtocol)
            {
                await UploadViaHandShakeAsync(fileinfo, fileId, name, pages);
            }
            else
            {
                await UploadPlainAsync(fileinfo, fileId, name, pages);
            }
        }
        catch (HttpRequestException hrex)
        {
            // Network failures are logged as warnings with message, stack trace and inner message,
            // then rethrown wrapped as "http error".
            logger.Warn($"{nameof(HttpRequestException)} in {nameof(WebSubmissionSubmissionService)}: {hrex.Message} {hrex.StackTrace} {hrex.InnerException?.Message}");
            throw new IppSubmissionException("http error", hrex);
        }
        catch (Exception ex)
        {
            // Every other exception lands here, including the IppSubmissionException raised inside
            // the upload methods for a missing token or a reported signature failure, so those
            // reach the caller wrapped again as "unexpected error". Cancellation after disposal is
            // reported the same way.
            logger.Error(ex, $"{nameof(WebSubmissionSubmissionService)}: {ex.Message} {ex.StackTrace} {ex.InnerException?.Message}");
            throw new IppSubmissionException("unexpected error", ex);
        }
    }

    protected override void DisposeManaged()
    {
        cancellation.Cancel();
    }

    private async Task UploadViaHandShakeAsync(FileInfo fileinfo, Guid fileId, string name, int pages)
    {
        var appId = localWebSubmissionConfiguration.AppId;
        // Disposing the token releases the semaphore it was built with, so that semaphore stays
        // held through hashing, upload and ticket opening, and is released even when one of them
        // throws.
        using (var uploadToken = await webSubmissionTokenService.GetUploadTokenAsync())
        {
            // A token whose Value is null counts as unavailable, and no request is sent.
            if (!uploadToken.HasValue)
            {
                throw new IppSubmissionException("no upload token available");
            }
            var filemd5 = CreateMd5FileHash(fileinfo);
            // The signature source is the lowercase hex MD5 of the ASCII concatenation appId +
            // token + file hash. For app id "A", token "T" and a 32-character file hash, the
            // hashed input is 34 characters and the result again 32 hex characters.
            var sigsource = CreateMd5CompleteHash(appId, uploadToken.Value, filemd5);
            // The configured key is base64 text that must decode to an encoded private key
            // BouncyCastle can parse; malformed base64 throws FormatException before any request
            // is made.
            var privateKey =
                PrivateKeyFactory.CreateKey(Convert.FromBase64String(localWebSubmissionConfiguration.RsaPrivateKey));
            // The signed bytes are the ASCII hex string itself, not the raw digest. The base64
            // signature can contain "+", "/" and "=", so it is escaped in the query below.
            var signature = CreateSignature(privateKey, Encoding.ASCII.GetBytes(sigsource));
            var uploadUrl = new UriBuilder(webSubmissionConfiguration.Url);
            // Every value is escaped, so the braces of the file id go out as %7B and %7D.
            uploadUrl.Query = FileQueryKey + "=" + Uri.EscapeDataString(fileId.ToString("B"))
                + "&" + NameQueryKey + "=" + Uri.EscapeDataString(name)
                + "&" + PagesQueryKey + "=" + Uri.EscapeDataString(pages.ToString())
                + "&" + AppidQueryKey + "=" + Uri.EscapeDataString(appId)
                + "&" + SigQueryKey + "=" + Uri.EscapeDataString(signature);
            var uri = uploadUrl.ExtendPath(UploadRequestPath).Uri;
            var result = await PerformUploadAsync(fileinfo, fileId, uri);
            // The response body is only searched for this marker; any other body counts as success
            // and the ticket page is opened.
            if (result.Contains("result=signaturefail"))
            {
                logger.Warn($"Incorrect signature reported for upload of file: {fileinfo.FullName}, title: {name}, signature: {signature}");
                throw new IppSubmissionException("incorrect signature");
            }
            OpenJobTicketUrlToUser(fileId.ToString("B"));
        }
    }

    private async Task UploadPlainAsync(FileInfo fileinfo, Guid fileId, string name, int pages)
    {
        // The file is opened just to read its length, which is sent as FileSize. That length
        // counts the file bytes only, not the 40-byte id prefix the stream may add.
        var size = 0L;
        using (var fileStream = File.OpenRead(fileinfo.FullName))
        {
            size = fileStream.Length;
        }
        var uploadUrl = new UriBuilder(webSubmissionConfiguration.Url);
        uploadUrl.Query = FileQueryKey + "=" + Uri.EscapeDataString(fileId.ToString("B"))
            + "&" + NameQueryKey + "=" + Uri.EscapeDataString(name)
            + "&" + PagesQueryKey + "=" + Uri.EscapeDataString(pages.ToString())
            + "&" + FiletypeQueryParameter
            + "&" + FilesizeQueryKey + "=" + Uri.EscapeDataString(size.ToString());
        var uri = uploadUrl.ExtendPath(UploadRequestPath).Uri;
        var result = await PerformUploadAsync(fileinfo, fileId, uri);
        // On this path the response is logged but not checked, so the ticket page opens whatever
        // the server answered.
        logger.Info($"Response from upload of file ({fileinfo.FullName}, title: {name}): {result}");
        OpenJobTicketUrlToUser(fileId.ToString("B"));
    }

    /// <summary>
    /// Opens the file anew and wraps it, letting the configured UploadCps flag decide whether the
    /// id line is prepended. Posts it with no extra headers, the 10-second timeout and the shared
    /// cancellation token, and returns the response body as text. Both streams are disposed once
    /// the post completes or throws.
    /// </summary>
    private async Task<string> PerformUploadAsync(FileInfo fileinfo, Guid fileId, Uri uri)
    {
        using (var fileStream = File.OpenRead(fileinfo.FullName))
        using (var webSubmissionStream = new WebSubmissionStream(fileStream, webSubmissionConfiguration.UploadCps, fileId))
        {
            return await httpService.PostAsync<WebSubmissionStream, string>(uri, webSubmissionStream,
                MediaTypeConfigurations.StreamAndPlainTextMediaTypeConfiguration, DefaultHeaders, DefaultTimeout, cancellation.Token);
        }
    }

    private string CreateMd5CompleteHash(string appid, string token, string fileHash)
    {
        // Encoding.ASCII turns any non-ASCII character in app id or token into "?" before hashing.
        var inputToCreateSignature = appid + token + fileHash;
        using (var md5 = MD5.Create())
        {
            var md5hash = md5.ComputeHash(Encoding.ASCII.GetBytes(inputToCreateSignature));
            return FormatMd5HashAsHexForward(md5hash);
        }
    }

    private static string CreateMd5FileHash(FileInfo fileinfo)
    {
        using (var md5 = MD5.Create())
        using (var stream = File.OpenRead(fileinfo.FullName))
        {
            // Reads the whole file, so on the handshake path the file is read twice: once here and
            // once for the upload.
            var md5hash = md5.ComputeHash(stream);
            return FormatMd5HashAsHexForward(md5hash);
        }
    }

    private static string CreateSignature(ICipherParameters privateKey, byte[] content)
    {
        // "SHA1withRSA" in BouncyCastle is a PKCS#1 v1.5 RSA signature over a SHA-1 digest;
        // Init(true, ...) selects signing, which needs a private key.
        var signer = SignerUtilities.GetSigner("SHA1withRSA");
        signer.Init(true, privateKey);
        signer.BlockUpdate(content, 0, content.Length);
        return Convert.ToBase64String(signer.GenerateSignature());
    }

    private static string FormatMd5HashAsHexForward(byte[] md5hash)
    {
        var sb = new StringBuilder();
        // Two lowercase hex digits per byte in array order, e.g. byte 0x0A becomes "0a"; a 16-byte
        // MD5 digest gives 32 characters.
        for (var i = 0; i < md5hash.Length; i++)
        {
            sb.Append($"{md5hash[i]:x2}");
        }
        return sb.ToString();
    }

    private void OpenJobTicketUrlToUser(string fileid)
    {
        // Ticket URL: the configured base URL extended by the ticket path, with a query of
        // mmtype=login.php plus the escaped file id.
        var jobticketUri = new UriBuilder(webSubmissionConfiguration.Url)
            {
                Query = MmtypeQueryParameter + "&" + FileQueryKey + "=" + Uri.EscapeDataString(fileid)
            }
            .ExtendPath(JobTicketPath).Uri;
        // The absolute ticket URL, with its query already escaped, is handed to the shell to open.
        var jobUrl = jobticketUri.AbsoluteUri;
        logger.Debug($"{nameof(WebSubmissionSubmissionService)}: Attempt to open: '{jobUrl}'");
        // UseShellExecute lets the operating system open the URL with its default handler; without
        // it Process.Start would try to run the URL as an executable file. The call does not wait
        // for the opened application.
        Process.Start(new ProcessStartInfo(jobUrl) { UseShellExecute = true, Verb = "open" });
    }

    /// <summary>
    /// Shared by every upload: no additional request headers and a 10-second timeout per post.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string>();
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Read-only wrapper that, when includeCpsHeader is set, emits the file id followed by CRLF
    /// ahead of the file content. That prefix is written only by CopyToAsync, while Position and
    /// the timeouts pass straight through to the file stream.
    /// </summary>
    private class WebSubmissionStream(Stream innerStream, bool includeCpsHeader, Guid id)
     : DelegatingStream(innerStream)
    {
        /// <summary>
        /// "{" + 36 GUID characters + "}" + CRLF, so 40 ASCII bytes.
        /// </summary>
        private readonly byte[] idBytes = Encoding.ASCII.GetBytes($"{id:B}\r\n");

        public override bool CanRead => InnerStream.CanRead;

        /// <summary>
        /// Reported as not seekable, whatever the file stream supports.
        /// </summary>
        public override bool CanSeek => false;

        public override bool CanWrite => false;

        /// <summary>
        /// Includes the prefix when it is sent, e.g. a 1000-byte file is reported as 1040 bytes,
        /// matching what CopyToAsync writes.
        /// </summary>
        public override long Length => InnerStream.Length + (includeCpsHeader ? idBytes.Length : 0);

        public override long Position { get => InnerStream.Position; set => InnerStream.Position = value; }

        public override int ReadTimeout { get => InnerStream.ReadTimeout; set => InnerStream.ReadTimeout = value; }

        public override bool CanTimeout => InnerStream.CanTimeout;

        public override int WriteTimeout { get => InnerStream.WriteTimeout; set => InnerStream.WriteTimeout = value; }

        public override async Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken)
        {
            if (includeCpsHeader)
            {
                await destination.WriteAsync(idBytes, 0, idBytes.Length, cancellationToken);
                // The inner copy gets a buffer 40 bytes smaller than requested, e.g. 81920 becomes
                // 81880, so callers must pass a buffer size above 40.
                await InnerStream.CopyToAsync(destination, bufferSize - idBytes.Length, cancellationToken);
            }
            else
            {
                await InnerStream.CopyToAsync(destination, bufferSize, cancellationToken);
            }
        }
    }
}
