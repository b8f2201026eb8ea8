/*
 * Obtains an upload token for web submission through an exchange with the configured server, one
 * caller at a time. GetUploadTokenAsync checks the protocol endpoint for the exact handshake
 * reply, then posts the app id and encoded public key. A pending reply starts the registration URL
 * as a process; any other reply is returned as the token. Every outcome, failures included, yields
 * a WebSubmissionToken carrying the semaphore, which this class acquires but does not release
 * itself. URIs and form data are built once in the constructor, and disposal cancels requests in
 * flight.
 */
using NLog;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using FenriVo.Utility.System;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.WebSubmission.Internal;

internal sealed class WebSubmissionTokenService : ManagedResource, IWebSubmissionTokenService
{
    private const string TokenRequestPath = "/momif/gettoken.php";
    private const string ProtocolQueryKey = "protocol";
    private const string ProtocolQueryValue = "what";

    private const string ExpectedProtocolResponse = "protocol=handshake";

    private const string AppIdFormKey = "appid";
    private const string PubkeyFormKey = "pubkey";

    private const string ExpectedPendingResponse = "client=pending";

    private const string RegisterRequestPath = "/default.php";
    private const string ActiontypeQueryKey = "actiontype";
    private const string ActiontypeQueryValue = "registerclient";

    private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string>();

    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    private readonly IHttpService httpService;
    private readonly IWebSubmissionConfiguration webSubmissionConfiguration;
    private readonly ILocalWebSubmissionConfiguration localWebSubmissionConfiguration;
    private readonly ILogger logger;

    private readonly Uri protocolUri;
    private readonly Uri tokenUri;
    private readonly FormDataCollection tokenFormDataCollection;
    private readonly Uri registrationUri;

    /// <summary>
    /// Taken in GetUploadTokenAsync and handed to each returned token. While it is held, another
    /// call waits at WaitAsync.
    /// </summary>
    private readonly SemaphoreSlim mutex = new(1);
    /// <summary>
    /// Canceled only by DisposeManaged. Its token is passed to both HTTP requests.
    /// </summary>
    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

    public WebSubmissionTokenService(
        IHttpService httpService,
        IWebSubmissionConfiguration webSubmissionConfiguration,
        ILocalWebSubmissionConfiguration localWebSubmissionConfiguration,
        ILogger logger)
    {
        httpService.ThrowIfNull(nameof(httpService));
        webSubmissionConfiguration.ThrowIfNull(nameof(webSubmissionConfiguration));
        localWebSubmissionConfiguration.ThrowIfNull(nameof(localWebSubmissionConfiguration));
        logger.ThrowIfNull(nameof(logger));

        this.httpService = httpService;
        this.webSubmissionConfiguration = webSubmissionConfiguration;
        this.localWebSubmissionConfiguration = localWebSubmissionConfiguration;
        this.logger = logger;

        // Probe URI: the configured Url with ExtendPath applied for TokenRequestPath and the query
        // protocol=what.
        protocolUri = new UriBuilder(this.webSubmissionConfiguration.Url)
        {
            Query = $"{ProtocolQueryKey}={Uri.EscapeDataString(ProtocolQueryValue)}",
        }.ExtendPath(TokenRequestPath)
        .Uri;

        // Same path as the probe but without a query; the token itself is requested by POST to it.
        tokenUri = new UriBuilder(this.webSubmissionConfiguration.Url)
        .ExtendPath(TokenRequestPath)
        .Uri;

        // pubkey is the Base64 of the ASCII bytes of the configured RSA public key text. For
        // example, "AB" gives bytes 65 and 66, then "QUI=".
        tokenFormDataCollection = new FormDataCollection(new Dictionary<string, string>
        {
            { AppIdFormKey, this.localWebSubmissionConfiguration.AppId },
            { PubkeyFormKey, Convert.ToBase64String(Encoding.ASCII.GetBytes(this.localWebSubmissionConfiguration.RsaPublicKey)) },
        });

        // Query is actiontype=registerclient&appid= followed by the escaped AppId, on the
        // RegisterRequestPath path of the configured Url.
        registrationUri = new UriBuilder(this.webSubmissionConfiguration.Url)
        {
            Query = $"{ActiontypeQueryKey}={Uri.EscapeDataString(ActiontypeQueryValue)}"
                 + $"&{AppIdFormKey}={Uri.EscapeDataString(this.localWebSubmissionConfiguration.AppId)}",
        }.ExtendPath(RegisterRequestPath)
        .Uri;
    }

    public async Task<IWebSubmissionToken> GetUploadTokenAsync()
    {
        try
        {
            // Waits with no timeout or token. The permit is not released in this method; it
            // travels with the returned token.
            await mutex.WaitAsync();

            // Any reply other than exactly protocol=handshake ends the attempt with an empty
            // token, before the key is posted.
            if (!await IsProtocolHandshakeAsync())
            {
                return CreateWebSubmissionToken(null);
            }

            string result = await ObtainToken();

            // A client=pending reply sends the user to the registration URL, and this attempt
            // still returns no token.
            if (result == ExpectedPendingResponse)
            {
                OpenRegistrationUrlToUser();
                return CreateWebSubmissionToken(null);
            }

            // Any other reply is taken as the token, e.g. token=abc123 becomes abc123.
            return CreateWebSubmissionToken(FormatToken(result));
        }
        catch (HttpRequestException exception)
        {
            // Network failures are logged as warnings. Other exceptions, including any
            // cancellation raised after disposal, are logged as errors below. Both paths return an
            // empty token, so callers never see an exception from this method.
            logger.Warn($"{nameof(HttpRequestException)} in {nameof(WebSubmissionTokenService)}: {exception.Message} {exception.StackTrace} {exception.InnerException?.Message}");
            return CreateWebSubmissionToken(null);
        }
        catch (Exception exception)
        {
            logger.Error(exception, $"Unexpected error in {nameof(WebSubmissionTokenService)}: {exception.Message} {exception.StackTrace}");
            return CreateWebSubmissionToken(null);
        }
    }

    private IWebSubmissionToken CreateWebSubmissionToken(string token)
    {
        return new WebSubmissionToken(mutex, token);
    }

    protected override void DisposeManaged()
    {
        // Cancels the shared token so pending probe or token requests stop.
        cancellation.Cancel();
    }

    private static string FormatToken(string result)
    {
        // Removes every occurrence of token=, not only a leading one.
        return result.Replace("token=", string.Empty);
    }

    private async Task<bool> IsProtocolHandshakeAsync()
    {
        string protocolResult = await httpService.GetAsync<string>(
            protocolUri,
            MediaTypeConfigurations.FormAndPlainTextMediaTypeConfiguration,
            DefaultHeaders,
            DefaultTimeout,
            cancellation.Token);

        // Exact, case-sensitive comparison; extra whitespace or a different case fails the check.
        bool protocolCorrect = protocolResult == ExpectedProtocolResponse;

        if (!protocolCorrect)
        {
            logger.Warn($"Protocol supported by {protocolUri} should be handshake, but is: {protocolResult}");
        }

        return protocolCorrect;
    }

    private async Task<string> ObtainToken()
    {
        // Posts the prebuilt appid and pubkey form and returns the raw response text unparsed.
        return await httpService.PostFormAsync<string>(
            tokenUri,
            tokenFormDataCollection,
            MediaTypeConfigurations.FormAndPlainTextMediaTypeConfiguration,
            DefaultHeaders,
            DefaultTimeout,
            cancellation.Token);
    }

    private void OpenRegistrationUrlToUser()
    {
        // The absolute URL is started as is; its query values were escaped when it was built.
        var urlString = registrationUri.AbsoluteUri;
        logger.Debug($"{nameof(WebSubmissionTokenService)}: Attempt to open: '{urlString}'");
        // Returns without waiting for the started process. A failure to start throws, and that
        // exception is caught in GetUploadTokenAsync, which then returns an empty token.
        Process.Start(urlString);
    }
}
