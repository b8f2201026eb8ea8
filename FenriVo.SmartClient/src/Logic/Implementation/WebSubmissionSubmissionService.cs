/*
 * Uploads a job's document file to a configured web submission server with an HTTP POST, then
 * opens that upload's job-ticket page in the user's default URL handler. SubmitAsync chooses a
 * signed handshake upload or a plain upload from configuration. Both build a query on the upload
 * path and send the file through PerformUploadAsync, which wraps it in a stream that can prepend
 * the file id line. The handshake path holds an upload token, hashes app id, token and file MD5,
 * and signs that hex text with RSA. Exceptions leaving SubmitAsync are logged and rethrown as
 * IppSubmissionException, and disposal cancels the token that running uploads share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Implementation;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.Utility.IO;
using FenriVo.Utility.System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace FenriVo.SmartClient.Logic.Implementation
{
	internal sealed class WebSubmissionSubmissionService : ManagedResource, ISubmissionService
	{
		/// <summary>
		/// Empty set passed on every POST, so no extra request headers are sent.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string>();
		private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);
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
		/// Shared by every upload from this instance; DisposeManaged cancels it, so a POST still in
		/// progress receives a cancelled token.
		/// </summary>
		private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
		private readonly IHttpService httpService;
		private readonly IWebSubmissionConfiguration webSubmissionConfiguration;
		private readonly ILocalWebSubmissionConfiguration localWebSubmissionConfiguration;
		private readonly IWebSubmissionTokenService webSubmissionTokenService;
		private readonly IProxyCredentialProvider proxyCredentialProvider;
		private readonly ILogger logger;

		public WebSubmissionSubmissionService(
			IHttpService httpService,
			IWebSubmissionConfiguration webSubmissionConfiguration,
			ILocalWebSubmissionConfiguration localWebSubmissionConfiguration,
			IWebSubmissionTokenService webSubmissionTokenService,
			IProxyCredentialProvider proxyCredentialProvider,
			ILogger logger)
		{
			httpService.ThrowIfNull(nameof(httpService));
			webSubmissionConfiguration.ThrowIfNull(nameof(webSubmissionConfiguration));
			localWebSubmissionConfiguration.ThrowIfNull(nameof(localWebSubmissionConfiguration));
			webSubmissionTokenService.ThrowIfNull(nameof(webSubmissionTokenService));
			proxyCredentialProvider.ThrowIfNull(nameof(proxyCredentialProvider));
			logger.ThrowIfNull(nameof(logger));
			this.httpService = httpService;
			this.webSubmissionConfiguration = webSubmissionConfiguration;
			this.localWebSubmissionConfiguration = localWebSubmissionConfiguration;
			this.webSubmissionTokenService = webSubmissionTokenService;
			this.proxyCredentialProvider = proxyCredentialProvider;
			this.logger = logger;
		}

		/// <summary>
		/// A new GUID is made per call, so submitting the same job twice yields two separate
		/// uploads and tickets. IppSubmissionException thrown by the handshake path is also caught
		/// by the general handler below and becomes the inner exception of an "unexpected error".
		/// </summary>
		public async Task SubmitAsync(IJob job)
		{
			try
			{
				var fileinfo = job.Document.File;
				var fileid = Guid.NewGuid();
				var title = job.JobName.Value.WithoutLanguage;
				// The page count is fixed at 1 and sent as the pages parameter for every
				// submission.
				var pages = 1;
				if (webSubmissionConfiguration.UseHandshakeProtocol)
				{
					await UploadViaHandShakeAsync(fileinfo, fileid, title, pages);
				}
				else
				{
					await UploadPlainAsync(fileinfo, fileid, title, pages);
				}
			}
			catch (HttpRequestException e)
			{
				// HttpRequestException must be caught before Exception, because C# matches catch
				// clauses in order; it is logged as a warning instead of an error.
				logger.Warn("HttpRequestException in WebSubmissionSubmissionService: " + e.Message + " " + e.StackTrace + " " + e.InnerException?.Message);
				throw new IppSubmissionException("http error", e);
			}
			catch (Exception e)
			{
				logger.Error("WebSubmissionSubmissionService: " + e.Message + " " + e.StackTrace + " " + e.InnerException?.Message);
				throw new IppSubmissionException("unexpected error", e);
			}
		}

		protected override void DisposeManaged()
		{
			this.cancellation.Cancel();
		}

		private async Task UploadViaHandShakeAsync(FileInfo fileinfo, Guid fileId, string name, int pages)
		{
			var appId = this.localWebSubmissionConfiguration.AppId;

			// The token stays held through hashing, upload and browser launch; disposing it at the
			// end of the using releases its semaphore.
			using (var uploadToken = await this.webSubmissionTokenService.GetUploadTokenAsync())
			{
				if (!uploadToken.HasValue)
				{
					throw new IppSubmissionException("no upload token available");
				}

				// The signed text is the MD5 of appId + token + file MD5, as 32 lowercase hex
				// characters, encoded as ASCII before signing.
				var fileHash = CreateMd5FileHash(fileinfo);
				var hash = CreateMd5CompleteHash(appId, uploadToken.Value, fileHash);
				// The private key is Base64 text from local configuration, decoded and parsed by
				// BouncyCastle's PrivateKeyFactory.
				var privateKey = PrivateKeyFactory.CreateKey(Convert.FromBase64String(this.localWebSubmissionConfiguration.RsaPrivateKey));
				var signature = CreateSignature(privateKey, Encoding.ASCII.GetBytes(hash));

				// Each value is escaped, so '+', '/' and '=' in the Base64 signature cannot change
				// the query. The file id uses the braced "B" GUID format, matching the id line
				// that the upload stream writes.
				Uri uri = new UriBuilder(this.webSubmissionConfiguration.Url)
				{
					Query =
						FileQueryKey + "=" + Uri.EscapeDataString(fileId.ToString("B")) + "&" +
						NameQueryKey + "=" + Uri.EscapeDataString(name) + "&" +
						PagesQueryKey + "=" + Uri.EscapeDataString(pages.ToString()) + "&" +
						AppidQueryKey + "=" + Uri.EscapeDataString(appId) + "&" +
						SigQueryKey + "=" + Uri.EscapeDataString(signature)
				}.ExtendPath(UploadRequestPath).Uri;

				var result = await this.PerformUploadAsync(fileinfo, fileId, uri);
				// The server reports a bad signature in the response body, not as an HTTP failure;
				// any other body counts as success.
				if (result.Contains("result=signaturefail"))
				{
					logger.Warn("Incorrect signature reported for upload of file: " + fileinfo.FullName + ", title: " + name + ", signature: " + signature);
					throw new IppSubmissionException("incorrect signature");
				}

				// Reached only after a successful upload, so no ticket page opens when the upload
				// fails.
				OpenJobTicketUrlToUser(fileId.ToString("B"));
			}
		}

		private async Task UploadPlainAsync(FileInfo fileinfo, Guid fileId, string name, int pages)
		{
			var filesize = 0L;
			// The file is opened only to read its length for FileSize. That value does not include
			// the id line prefix.
			using (var fs = File.OpenRead(fileinfo.FullName))
			{
				filesize = fs.Length;
			}

			Uri uri = new UriBuilder(this.webSubmissionConfiguration.Url)
			{
				Query =
					FileQueryKey + "=" + Uri.EscapeDataString(fileId.ToString("B")) + "&" +
					NameQueryKey + "=" + Uri.EscapeDataString(name) + "&" +
					PagesQueryKey + "=" + Uri.EscapeDataString(pages.ToString()) + "&" +
					FiletypeQueryParameter + "&" +
					FilesizeQueryKey + "=" + Uri.EscapeDataString(filesize.ToString())
			}.ExtendPath(UploadRequestPath).Uri;

			var result = await this.PerformUploadAsync(fileinfo, fileId, uri);
			this.logger.Info("Response from upload of file (" + fileinfo.FullName + ", title: " + name + "): " + result);
			OpenJobTicketUrlToUser(fileId.ToString("B"));
		}

		/// <summary>
		/// Both the file stream and the wrapper are disposed only after the awaited POST finishes,
		/// because the await is inside the using blocks. UploadCps decides whether the id line is
		/// written before the file bytes.
		/// </summary>
		private async Task<string> PerformUploadAsync(FileInfo fileinfo, Guid fileId, Uri uri)
		{
			using (var stream = File.OpenRead(fileinfo.FullName))
			using (var content = new WebSubmissionStream(stream, this.webSubmissionConfiguration.UploadCps, fileId))
			{
				return await this.httpService.PostAsync<WebSubmissionStream, string>(uri,
					content,
					MediaTypeConfigurations.StreamAndPlainTextMediaTypeConfiguration,
					DefaultHeaders,
					DefaultTimeout,
					this.cancellation.Token);
			}
		}

		/// <summary>
		/// Example: appid "A", token "T" and file hash h produce the MD5 of the ASCII string "AT" +
		/// h, formatted as lowercase hex.
		/// </summary>
		private string CreateMd5CompleteHash(string appid, string token, string fileHash)
		{
			var hashinput = appid + token + fileHash;
			using (var md5 = System.Security.Cryptography.MD5.Create())
			{
				return FormatMd5HashAsHexForward(md5.ComputeHash(Encoding.ASCII.GetBytes(hashinput)));
			}
		}

		private static string CreateMd5FileHash(FileInfo fileinfo)
		{
			using (var md5 = System.Security.Cryptography.MD5.Create())
			using (var fileStream = File.OpenRead(fileinfo.FullName))
			{
				return FormatMd5HashAsHexForward(md5.ComputeHash(fileStream));
			}
		}

		/// <summary>
		/// "SHA1withRSA" is RSA PKCS#1 v1.5 over a SHA-1 digest of content; the raw signature bytes
		/// are returned as Base64.
		/// </summary>
		private static string CreateSignature(ICipherParameters privateKey, byte[] content)
		{
			var signer = SignerUtilities.GetSigner("SHA1withRSA");
			signer.Init(true, privateKey);
			signer.BlockUpdate(content, 0, content.Length);
			var rawSignature = signer.GenerateSignature();
			return Convert.ToBase64String(rawSignature);
		}

		/// <summary>
		/// Each byte becomes two lowercase hex digits, e.g. 0x0A gives "0a", so a 16-byte MD5 gives
		/// 32 characters.
		/// </summary>
		private static string FormatMd5HashAsHexForward(byte[] md5hash)
		{
			var sBuilder = new StringBuilder();

			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string.
			foreach (var t in md5hash)
			{
				sBuilder.Append(string.Format("{0:x2}", t));
			}
			return sBuilder.ToString();
		}

		/// <summary>
		/// The ticket URL has the same base as uploads, with the default.php path and the braced
		/// file id as the file parameter.
		/// </summary>
		private void OpenJobTicketUrlToUser(string fileid)
		{
			Uri uriwebsubhomepage = new UriBuilder(this.webSubmissionConfiguration.Url)
			{
				Query =
					MmtypeQueryParameter + "&" +
					FileQueryKey + "=" + Uri.EscapeDataString(fileid)
			}.ExtendPath(JobTicketPath).Uri;
			var url = Uri.EscapeUriString(uriwebsubhomepage.ToString());

			this.logger.Debug("WebSubmissionSubmissionService: Attempt to open: '" + url + "'");
			// UseShellExecute with the "open" verb lets the operating system pick the default
			// handler for the URL. The launch is not awaited and its Process result is discarded.
			var startinfo = new ProcessStartInfo(url);
			startinfo.UseShellExecute = true;
			startinfo.Verb = "open";
			Process.Start(startinfo);
		}


		/// <summary>
		/// Produces data only through CopyToAsync; every read, write, seek and flush member throws
		/// NotSupportedException.
		/// </summary>
		private class WebSubmissionStream : DelegatingStream
		{
			private readonly byte[] idBytes;
			private readonly bool includeCpsHeader;

			public WebSubmissionStream(Stream innerStream, bool includeCpsHeader, Guid id)
				: base(innerStream)
			{
				// A braced GUID is 38 ASCII characters, so with CRLF the prefix is 40 bytes.
				this.idBytes = Encoding.ASCII.GetBytes(id.ToString("B") + "\r\n");
				this.includeCpsHeader = includeCpsHeader;
			}

			public override bool CanRead => this.InnerStream.CanRead;

			public override bool CanSeek => false;

			public override bool CanWrite => false;

			/// <summary>
			/// The prefix is counted only when it will be written, e.g. a 1000-byte file reports
			/// 1040 with the header and 1000 without it.
			/// </summary>
			public override long Length => this.InnerStream.Length +
				(this.includeCpsHeader ? this.idBytes.Length : 0);

			public override long Position { get => this.InnerStream.Position; set => this.InnerStream.Position = value; }

			public override int ReadTimeout { get => this.InnerStream.ReadTimeout; set => this.InnerStream.ReadTimeout = value; }

			public override bool CanTimeout => this.InnerStream.CanTimeout;

			public override int WriteTimeout { get => this.InnerStream.WriteTimeout; set => this.InnerStream.WriteTimeout = value; }

			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new NotSupportedException();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				throw new NotSupportedException();
			}

			public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
			{
				throw new NotSupportedException();
			}

			public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
			{
				throw new NotSupportedException();
			}

			public override int EndRead(IAsyncResult asyncResult)
			{
				throw new NotSupportedException();
			}

			public override int ReadByte()
			{
				throw new NotSupportedException();
			}

			public override void Flush()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The id line is written first, then the file. The inner copy's buffer size is reduced
			/// by the prefix length, e.g. 81920 becomes 81880.
			/// </summary>
			public override async Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken)
			{
				if (this.includeCpsHeader)
				{
					await destination.WriteAsync(this.idBytes, 0, this.idBytes.Length, cancellationToken);
					await this.InnerStream.CopyToAsync(destination, bufferSize - this.idBytes.Length, cancellationToken);
				}
				else
				{
					await this.InnerStream.CopyToAsync(destination, bufferSize, cancellationToken);
				}
			}

			public override Task FlushAsync(CancellationToken cancellationToken)
			{
				throw new NotSupportedException();
			}

			public override void SetLength(long value)
			{
				throw new NotSupportedException();
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				throw new NotSupportedException();
			}

			public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
			{
				throw new NotSupportedException();
			}

			public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
			{
				throw new NotSupportedException();
			}

			public override void EndWrite(IAsyncResult asyncResult)
			{
				throw new NotSupportedException();
			}

			public override void WriteByte(byte value)
			{
				throw new NotSupportedException();
			}
		}
	}
}
