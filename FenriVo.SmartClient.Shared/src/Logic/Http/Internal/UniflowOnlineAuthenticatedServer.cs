/*
 * Sends authenticated HTTPS requests from the SmartClient to its registered management server,
 * with one method per endpoint. Each request method checks its cancellation token, plus any
 * arguments it has, and then passes a lambda to PerformAuthenticatedAsync.
 * PerformAuthenticatedAsync refuses to run while the connection service reports offline mode and
 * otherwise invokes the lambda. The lambda builds the target URI from the configured management
 * server host, fetches a bearer token, and sends through the HTTP service with a fixed timeout.
 * Because the token is read inside the lambda, a 401 response lets PerformAuthenticatedAsync
 * invalidate the cached token and run the same lambda once more, fetching the token again. The two
 * public print methods also translate server error statuses into their own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;
using FenriVo.Utility.Net.Http;
using FenriVo.Utility.System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Authorization = FenriVo.Utility.Net.Http.Authorization;


namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

/// <summary>
/// Implements the SendXXX routines exposed by IUniflowOnlineAuthenticatedServer.
/// </summary>
internal sealed class UniflowOnlineAuthenticatedServer : IUniflowOnlineAuthenticatedServer {
    /// <summary>
    /// Base header set shared by every request. GetHeadersAuthenticated copies it and never
    /// modifies it, so one static instance serves all calls. ClientType is a const, so its value is
    /// available here regardless of the order in which static fields are initialized.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string> {
        { "X-ClientType", ClientType }
    };

    /// <summary>
    /// Ten-second limit used by the ordinary JSON, XML and HEAD calls.
    /// </summary>
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);
    /// <summary>
    /// Used only by the multipart job submission and the package download, which transfer whole
    /// files rather than small documents.
    /// </summary>
    private static readonly TimeSpan LargeTransferTimeout = TimeSpan.FromSeconds(120);
    /// <summary>
    /// Sent only on the package download, alongside the bearer Authorization header.
    /// </summary>
    private const string TransactionTokenHeaderName = "X-TransactionToken";

    /// <summary>
    /// Identifies this client, including the supported platform, to the server.
    /// </summary>
    public const string ClientType = "SmartClientForMac";

    /// <summary>
    /// Consulted at the start of every request; while it reports disabled, nothing is sent.
    /// </summary>
    private readonly IUniflowOnlineConnectionService uniflowOnlineConnectionService;
    private readonly IHttpService httpService;
    /// <summary>
    /// Supplies the bearer token for every request and invalidates it after a 401, which is what
    /// gives the single retry a chance to succeed.
    /// </summary>
    private readonly IPeerAuthorizationService peerAuthorizationService;
    /// <summary>
    /// Its ManagementServer value becomes the host part of every request URI.
    /// </summary>
    private readonly IRegistrationConfiguration registrationConfiguration;

    /// <summary>
    /// All four dependencies are required, and each one is checked before any field is assigned.
    /// </summary>
    public UniflowOnlineAuthenticatedServer(
        IUniflowOnlineConnectionService uniflowOnlineConnectionService,
        IHttpService httpService,
        IPeerAuthorizationService peerAuthorizationService,
        IRegistrationConfiguration registrationConfiguration) {
        uniflowOnlineConnectionService.ThrowIfNull(nameof(uniflowOnlineConnectionService));
        httpService.ThrowIfNull(nameof(httpService));
        peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
        registrationConfiguration.ThrowIfNull(nameof(registrationConfiguration));

        this.uniflowOnlineConnectionService = uniflowOnlineConnectionService;
        this.httpService = httpService;
        this.peerAuthorizationService = peerAuthorizationService;
        this.registrationConfiguration = registrationConfiguration;
    }

    /// <inheritdoc />
    public Uri BaseUri => GetManagementServerUri();

    /// <inheritdoc />
    public Task<EmptyResponse> SendUniFlowOnlineJobSubmissionRequestAsync(Guid userId,
        Dictionary<string, HttpContent> parts, CancellationToken cancellationToken) {
        // These checks run in a non-async method, so an already cancelled token throws directly
        // from this call instead of faulting the returned task. The same holds for every non-async
        // sender below.
        userId.ThrowIfEmpty(nameof(userId));
        parts.ThrowIfNull(nameof(parts));
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // The user id uses the N format, which puts 32 hex digits without hyphens into the
            // path. The parts are posted as given, and the long transfer timeout applies.
            return await httpService.PostMultipartFormAsync<EmptyResponse>(GetManagementServerUri($"api/v1/smartclient/printjob/{userId:N}"),
                parts, MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken), LargeTransferTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<UniversalOutputQueueForwardPrintJobResponse> SendUniversalOutputQueueForwardPrintJobRequestAsync(
        UniversalOutputQueueForwardPrintJobRequest request, CancellationToken cancellationToken) {
        request.ThrowIfNull(nameof(request));
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            return await httpService.PostAsync<UniversalOutputQueueForwardPrintJobRequest, UniversalOutputQueueForwardPrintJobResponse>(GetManagementServerUri("api/v1/devices/universaloutputqueue/print/forwardingjob"),
                request, MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<EmptyResponse> SendUniversalOutputQueueForwardPrintJobReadyRequestAsync(Guid jobId, UniversalOutputQueueForwardPrintJobReadyRequest request, CancellationToken cancellationToken) {
        jobId.ThrowIfEmpty(nameof(jobId));
        request.ThrowIfNull(nameof(request));
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // jobId is formatted with N here as well, so the path segment has no hyphens.
            return await httpService.PostAsync<UniversalOutputQueueForwardPrintJobReadyRequest, EmptyResponse>(GetManagementServerUri($"api/v1/devices/universaloutputqueue/print/forwardingjob/{jobId:N}/spoolfilereadiness"),
                request, MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<PublicPrintJobResponse> SendPublicPrintJobRequestAsync(PublicPrintJobRequest request, CancellationToken cancellationToken) {
        // This method is async, unlike most senders, so argument and cancellation failures surface
        // through the returned task rather than being thrown from the call.
        request.ThrowIfNull(nameof(request));
        cancellationToken.ThrowIfCancellationRequested();

        try {
            // The call is awaited inside try so that a RemoteServerException from either attempt
            // is translated below, including a 401 that is still returned after the retry.
            return await PerformAuthenticatedAsync(async () => {
                return await httpService.PostAsync<PublicPrintJobRequest, PublicPrintJobResponse>(GetManagementServerUri("api/v1/smartclient/publicprint/submission"),
                    request, MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
            }, cancellationToken);
        } catch (RemoteServerException ex) {
            // 403 becomes UserNotLicensedException and 404 becomes
            // UserIdentifierNotResolvedException. Any other status, for example 500 or a 401 left
            // after the retry, falls through to PrintJobSubmissionFailedException.
            switch (ex.Response.StatusCode) {
                case System.Net.HttpStatusCode.Forbidden:
                    throw new UserNotLicensedException();

                case System.Net.HttpStatusCode.NotFound:
                    throw new UserIdentifierNotResolvedException();
            }

            throw new PrintJobSubmissionFailedException();
        }
    }

    /// <inheritdoc />
    public async Task<EmptyResponse> SendPublicPrintJobReadyRequestAsync(string submissionId, PublicPrintJobReadyRequest request, CancellationToken cancellationToken) {
        // Only null is rejected for submissionId; the string is placed into the path as given.
        submissionId.ThrowIfNull(nameof(submissionId));
        request.ThrowIfNull(nameof(request));
        cancellationToken.ThrowIfCancellationRequested();

        try {
            return await PerformAuthenticatedAsync(async () => {
                return await httpService.PostAsync<PublicPrintJobReadyRequest, EmptyResponse>(GetManagementServerUri($"api/v1/smartclient/publicprint/submission/{submissionId}/finish"),
                    request, MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
            }, cancellationToken);
        } catch (RemoteServerException ex) {
            // Only 413 gets its own exception. Every other server status here, including 403 and
            // 404, becomes PrintJobSubmissionFailedException.
            if (ex.Response.StatusCode == System.Net.HttpStatusCode.RequestEntityTooLarge) {
                throw new PrintJobTooLargeException();
            }

            throw new PrintJobSubmissionFailedException();
        }
    }

    /// <inheritdoc />
    public Task<PeersResponse> SendPeerRegistrationRequestAsync(PeersRequest peersRequest, CancellationToken cancellationToken) {
        peersRequest.ThrowIfNull(nameof(peersRequest));
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // This is the one request sent with the custom XML media configuration instead of
            // JSON, for both the request body and the response.
            return await httpService.PostAsync<PeersRequest, PeersResponse>(GetManagementServerUri("api/v1/services/peers"),
                peersRequest, MediaTypeConfigurations.CustomXmlMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<PrinterMonitoringConfigurationResponse> SendPrinterMonitoringConfigurationRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            return await httpService.GetAsync<PrinterMonitoringConfigurationResponse>(GetManagementServerUri("api/v1/printermonitoringconfiguration"), MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<bool> SendIsBudgetEnabledRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        // HEAD returns no body, so the answer comes purely from the status. The method returns
        // true only for a status from 200 through 299.
        return (await PerformAuthenticatedAsync(async () => {
            return await httpService.HeadAsync(GetManagementServerUri("api/v1/budget/users/current"),
                await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken)).IsSuccessStatusCode;
    }

    /// <inheritdoc />
    public Task<UniversalOutputQueuePrintersResponse> SendPdfMailboxPrintersRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // limit=100 is sent as the whole query string, and no further pages are requested by
            // this method.
            return await httpService.GetAsync<UniversalOutputQueuePrintersResponse>(GetManagementServerUri("api/v1/devices/universaloutputqueue/printers/mailboxpdf", query: "limit=100"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<UniversalOutputQueuePrintersResponse> SendUniversalOutputQueueIppPrintersRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // Same limit as the mailbox list; only the path suffix differs.
            return await httpService.GetAsync<UniversalOutputQueuePrintersResponse>(GetManagementServerUri("api/v1/devices/universaloutputqueue/printers/ipppdf", query: "limit=100"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<UniversalOutputQueuePrintersResponse> SendUniversalOutputQueueZeroTrustPrintersRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // Same limit again, on the printer list path that has no type suffix.
            return await httpService.GetAsync<UniversalOutputQueuePrintersResponse>(GetManagementServerUri("api/v1/devices/universaloutputqueue/printers", query: "limit=100"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<UniversalOutputQueueConfigurationResponse> SendUniversalOutputQueueConfigurationRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            return await httpService.GetAsync<UniversalOutputQueueConfigurationResponse>(GetManagementServerUri("api/v1/devices/universaloutputqueue/configuration/nativeclient"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<AccountingDataUploadResponse> SendAccountingDataUploadRequestAsync(AccountingUploadRequest request, CancellationToken cancellationToken) {
        request.ThrowIfNull(nameof(request));
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            return await httpService.PostAsync<AccountingUploadRequest, AccountingDataUploadResponse>(GetManagementServerUri("api/v1/accounting/upload"),
                request, MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<DiagnosticsConfigurationResponse> SendDiagnosticsConfigurationRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            return await httpService.GetAsync<DiagnosticsConfigurationResponse>(GetManagementServerUri("api/v1/diagnostics"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<DiagnosticsUploadInformationResponse> SendDiagnosticsUploadInformationRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            return await httpService.GetAsync<DiagnosticsUploadInformationResponse>(GetManagementServerUri("api/v1/diagnostics/uploadinformation"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<AutoUpdateAvailabilityResponse> SendAutoUpdateAvailabilityRequestAsync(SmartClientInstallerId installerId, SmartClientPackageVersion packageVersion, CancellationToken cancellationToken) {
        installerId.ThrowIfNull(nameof(installerId));
        packageVersion.ThrowIfNull(nameof(packageVersion));
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // The installer id is sent in digit form and the package version as its raw value,
            // both as query parameters.
            return await httpService.GetAsync<AutoUpdateAvailabilityResponse>(GetManagementServerUri("api/v2/packageupdate/smartclient/mac/version", query: $"installerid={installerId.ToDigitString()}&packageversion={packageVersion.Value}"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<AutoUpdateTokenResponse> SendAutoUpdateTokenRequestAsync(SmartClientInstallerId installerId, SmartClientPackageVersion packageVersion, CancellationToken cancellationToken) {
        installerId.ThrowIfNull(nameof(installerId));
        packageVersion.ThrowIfNull(nameof(packageVersion));
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // Unlike the availability check, the installer id goes into the path, and only the
            // package version stays in the query.
            return await httpService.GetAsync<AutoUpdateTokenResponse>(GetManagementServerUri($"api/v2/packageupdate/smartclient/mac/token/{installerId.ToDigitString()}", query: $"&packageversion={packageVersion.Value}"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<HttpResponseMessage> SendAutoUpdatePackageDownloadRequestAsync(SmartClientInstallerId installerId, SmartClientPackageVersion packageVersion, string transactionToken, CancellationToken cancellationToken) {
        installerId.ThrowIfNull(nameof(installerId));
        packageVersion.ThrowIfNull(nameof(packageVersion));
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            // HeaderBuilder extends the authenticated headers with X-TransactionToken. The untyped
            // GetAsync hands back the whole HttpResponseMessage rather than a deserialized model.
            // Because the headers are built inside the lambda, a retry after a 401 sends a new
            // bearer token with the same transaction token.
            return await httpService.GetAsync(GetManagementServerUri($"api/v2/packageupdate/smartclient/mac/download/{installerId.ToDigitString()}", query: $"packageversion={packageVersion.Value}"),
                new HeaderBuilder(await GetHeadersAuthenticatedAsync(cancellationToken)).Add(TransactionTokenHeaderName, transactionToken).Build(), LargeTransferTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<EmergencyModeStatusUriResponse> SendEmergencyModeStatusSettingsRequestAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            return await httpService.GetAsync<EmergencyModeStatusUriResponse>(GetManagementServerUri("api/v1/manualemergencymode/settings"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }
    
    /// <inheritdoc />
    public Task<PublicSignUpConfigurationResponse> GetPublicSignUpConfigurationAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();

        return PerformAuthenticatedAsync(async () => {
            return await httpService.GetAsync<PublicSignUpConfigurationResponse>(GetManagementServerUri("api/v1/identityproviders/emaillogin/publicsignup"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration, await GetHeadersAuthenticatedAsync(cancellationToken), DefaultTimeout, cancellationToken);
        }, cancellationToken);
    }

    /// <summary>
    /// Performs an authenticated request and retries one time if the token was not accepted.
    /// </summary>
    private async Task<TResponse> PerformAuthenticatedAsync<TResponse>(Func<Task<TResponse>> sendAsync, CancellationToken cancellationToken) {
        // Checked on every call before any token is requested, so offline mode never triggers
        // token acquisition. The exception carries status code 0, because default(HttpStatusCode)
        // is zero and matches no named member.
        if (!uniflowOnlineConnectionService.IsEnabled) {
            throw new HttpRequestException("The SmartClient is in Offline mode.", null, default(HttpStatusCode));
        }

        // Only a RemoteServerException with status 401 is caught. Any other exception, and any
        // failure of the second attempt, propagates to the caller, so at most two requests are
        // sent per call.
        try {
            // Each invocation of sendAsync fetches the token and builds the headers again. That
            // lets the second call below use whatever token the authorization service provides
            // after invalidation.
            return await sendAsync();
        } catch (RemoteServerException ex) when (ex.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
            // Invalidate the cached token
            await peerAuthorizationService.InvalidateAccessTokenAsync(cancellationToken);

            // Repeat the request with a refreshed access token.
            return await sendAsync();
        }
    }

    /// <summary>
    /// Builds a fresh dictionary per request from DefaultHeaders and adds the bearer Authorization
    /// header, leaving the shared static set unchanged.
    /// </summary>
    private static IReadOnlyDictionary<string, string> GetHeadersAuthenticated(string accessToken) {
        return new Dictionary<string, string>(DefaultHeaders) {
            { "Authorization", Authorization.Bearer(accessToken) }
        };
    }

    /// <summary>
    /// Asks the peer authorization service for the token on every call; this is the step the retry
    /// depends on after invalidation.
    /// </summary>
    private async Task<IReadOnlyDictionary<string, string>> GetHeadersAuthenticatedAsync(CancellationToken cancellationToken) {
        return GetHeadersAuthenticated(await peerAuthorizationService.GetAccessTokenAsync(cancellationToken));
    }

    /// <summary>
    /// The scheme is always HTTPS on its default port, the host is the configured management
    /// server, and path and query are set as passed. With neither given, as for BaseUri, the result
    /// is the server root.
    /// </summary>
    private Uri GetManagementServerUri(string? path = null, string? query = null) {
        return new UriBuilder(Uri.UriSchemeHttps, registrationConfiguration.ManagementServer) {
            Path = path, Query = query
        }.Uri;
    }
}
