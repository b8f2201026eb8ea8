/*
 * Client for a management server's REST API. Each public method checks its arguments
 * synchronously, builds an https URI under "api/v1" on the host taken from registration
 * configuration, and sends a JSON request (custom XML for peer registration) with a bearer token
 * through the HTTP service. Every call goes through PerformAuthenticatedAsync. On a 401
 * RemoteServerException it invalidates the access token and runs the same lambda once more;
 * because the headers are built inside the lambda, the retry requests a token again. Headers are
 * copied per call from a static base set. Every call except job submission uses the 10-second
 * timeout.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    /// <summary>
    ///     Communication with the uniFLOW Online management server (i.e. PSaaS service in Azure).
    /// </summary>
    internal sealed class UniflowOnlineAuthenticatedServer : IUniflowOnlineAuthenticatedServer
    {
        /// <summary>
        /// Sent as the X-ClientType header on every request from this class.
        /// </summary>
        public const string ClientType = "SmartClientForMac";

        /// <summary>
        /// Shared base headers; GetHeadersAuthenticated copies them, so the Authorization entry is
        /// never added to this dictionary.
        /// </summary>
        private static readonly IDictionary<string, string> DefaultHeaders = new Dictionary<string, string>
        {
            ["X-ClientType"] = ClientType
        };

        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);
        private readonly IHttpService httpService;

        private readonly IPeerAuthorizationService peerAuthorizationService;

        private readonly IRegistrationConfiguration registrationConfiguration;

        public UniflowOnlineAuthenticatedServer(
            IHttpService httpService,
            IPeerAuthorizationService peerAuthorizationService,
            IRegistrationConfiguration registrationConfiguration)
        {
            httpService.ThrowIfNull(nameof(httpService));
            peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
            registrationConfiguration.ThrowIfNull(nameof(registrationConfiguration));

            this.httpService = httpService;
            this.peerAuthorizationService = peerAuthorizationService;
            this.registrationConfiguration = registrationConfiguration;
        }

        /// <summary>
        /// Evaluated on each read, so it reflects the current management server setting; with no
        /// subPath the URI has only scheme and host.
        /// </summary>
        public Uri BaseUri => GetManagementServerUri();

        public Task<EmptyResponse> SendUniFlowOnlineJobSubmissionRequestAsync(
            Guid userId,
            Dictionary<string, HttpContent> parts,
            CancellationToken cancellationToken)
        {
            userId.ThrowIfEmpty(nameof(userId));
            parts.ThrowIfNull(nameof(parts));
            // These methods are not async, so argument and cancellation failures throw from the
            // call itself rather than through the returned task.
            cancellationToken.ThrowIfCancellationRequested();

            // The "N" format writes the GUID as 32 hex digits without hyphens; the timeout is 120
            // seconds here instead of the default 10.
            return PerformAuthenticatedAsync(async () => await httpService.PostMultipartFormAsync<EmptyResponse>(
                GetManagementServerUri($"smartclient/printjob/{userId:N}"),
                parts,
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken),
                TimeSpan.FromSeconds(120),
                cancellationToken));
        }

        public Task<UniversalOutputQueueForwardPrintJobResponse> SendUniversalOutputQueueForwardPrintJobRequestAsync(
            UniversalOutputQueueForwardPrintJobRequest request,
            CancellationToken cancellationToken)
        {
            request.ThrowIfNull(nameof(request));
            cancellationToken.ThrowIfCancellationRequested();

            // The request is serialized as JSON and the reply is deserialized into the
            // forwarding-job response.
            return PerformAuthenticatedAsync(
                async () => await httpService.PostAsync<UniversalOutputQueueForwardPrintJobRequest, UniversalOutputQueueForwardPrintJobResponse>(
                    GetManagementServerUri("devices/universaloutputqueue/print/forwardingjob"),
                    request,
                    MediaTypeConfigurations.JsonMediaTypeConfiguration,
                    await GetHeadersAuthenticatedAsync(cancellationToken),
                    DefaultTimeout,
                    cancellationToken));
        }

        public Task<EmptyResponse> SendUniversalOutputQueueForwardPrintJobReadyRequestAsync(
            Guid jobId,
            UniversalOutputQueueForwardPrintJobReadyRequest request,
            CancellationToken cancellationToken)
        {
            jobId.ThrowIfEmpty(nameof(jobId));
            request.ThrowIfNull(nameof(request));
            cancellationToken.ThrowIfCancellationRequested();

            // jobId is placed in the path in "N" format, so one job's readiness is reported at a
            // URI unique to that job.
            return PerformAuthenticatedAsync(
                async () => await httpService.PostAsync<UniversalOutputQueueForwardPrintJobReadyRequest, EmptyResponse>(
                    GetManagementServerUri($"devices/universaloutputqueue/print/forwardingjob/{jobId:N}/spoolfilereadiness"),
                    request,
                    MediaTypeConfigurations.JsonMediaTypeConfiguration,
                    await GetHeadersAuthenticatedAsync(cancellationToken),
                    DefaultTimeout,
                    cancellationToken));
        }

        public Task<PeersResponse> SendPeerRegistrationRequestAsync(PeersRequest peersRequest, CancellationToken cancellationToken)
        {
            peersRequest.ThrowIfNull(nameof(peersRequest));
            cancellationToken.ThrowIfCancellationRequested();

            // The only call here that uses the custom XML media type configuration instead of
            // JSON.
            return PerformAuthenticatedAsync(
                async () => await httpService.PostAsync<PeersRequest, PeersResponse>(
                    GetManagementServerUri("services/peers"),
                    peersRequest,
                    MediaTypeConfigurations.CustomXmlMediaTypeConfiguration,
                    await GetHeadersAuthenticatedAsync(cancellationToken),
                    DefaultTimeout,
                    cancellationToken));
        }

        public Task<PrinterMonitoringConfigurationResponse> SendPrinterMonitoringConfigurationRequestAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            return PerformAuthenticatedAsync(async () => await httpService.GetAsync<PrinterMonitoringConfigurationResponse>(
                GetManagementServerUri("printermonitoringconfiguration"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken),
                DefaultTimeout,
                cancellationToken));
        }

        // ReSharper disable once InconsistentNaming
        public Task<UniversalOutputQueuePrintersResponse> SendUniversalOutputQueueIppPrintersRequestAsync(
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Same query as the zero-trust call but with the extra "ipppdf" path segment; named
            // arguments let query precede subPath, and "limit=100" becomes the URI query string.
            return PerformAuthenticatedAsync(async () => await httpService.GetAsync<UniversalOutputQueuePrintersResponse>(
                GetManagementServerUri(query: "limit=100", subPath: "devices/universaloutputqueue/printers/ipppdf"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken),
                DefaultTimeout,
                cancellationToken));
        }

        public Task<UniversalOutputQueuePrintersResponse> SendUniversalOutputQueueZeroTrustPrintersRequestAsync(
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Differs from the IPP printer request only by the missing "ipppdf" segment.
            return PerformAuthenticatedAsync(async () => await httpService.GetAsync<UniversalOutputQueuePrintersResponse>(
                GetManagementServerUri(query: "limit=100", subPath: "devices/universaloutputqueue/printers"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken),
                DefaultTimeout,
                cancellationToken));
        }

        public Task<UniversalOutputQueueConfigurationResponse> SendUniversalOutputQueueConfigurationRequestAsync(
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The "nativeclient" segment selects the configuration endpoint this client reads.
            return PerformAuthenticatedAsync(async () =>
                await httpService.GetAsync<UniversalOutputQueueConfigurationResponse>(
                    GetManagementServerUri("devices/universaloutputqueue/configuration/nativeclient"),
                    MediaTypeConfigurations.JsonMediaTypeConfiguration,
                    await GetHeadersAuthenticatedAsync(cancellationToken),
                    DefaultTimeout,
                    cancellationToken));
        }

        public Task<AccountingDataUploadResponse> SendAccountingDataUploadRequestAsync(AccountingUploadRequest request, CancellationToken cancellationToken)
        {
            request.ThrowIfNull(nameof(request));
            cancellationToken.ThrowIfCancellationRequested();

            // Posts accounting data as JSON and returns the server's upload response.
            return PerformAuthenticatedAsync(async () => await httpService.PostAsync<AccountingUploadRequest, AccountingDataUploadResponse>(
                GetManagementServerUri("accounting/upload"),
                request,
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken),
                DefaultTimeout,
                cancellationToken));
        }

        public Task<DiagnosticsConfigurationResponse> SendDiagnosticsConfigurationRequestAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Fetches the diagnostics configuration; the diagnostics upload information comes from
            // a separate endpoint.
            return PerformAuthenticatedAsync(async () => await httpService.GetAsync<DiagnosticsConfigurationResponse>(
                GetManagementServerUri("diagnostics"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken),
                DefaultTimeout,
                cancellationToken));
        }

        public Task<DiagnosticsUploadInformationResponse> SendDiagnosticsUploadInformationRequestAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The upload information is a separate call from the diagnostics configuration above.
            return PerformAuthenticatedAsync(async () =>await httpService.GetAsync<DiagnosticsUploadInformationResponse>(
                GetManagementServerUri("diagnostics/uploadinformation"),
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                await GetHeadersAuthenticatedAsync(cancellationToken),
                DefaultTimeout,
                cancellationToken));
        }

        /// <summary>
        /// The exception filter only catches RemoteServerException with status 401; any other
        /// exception, and any exception from the retry, including a second 401, propagates to the
        /// caller. There is at most one retry.
        /// </summary>
        private async Task<TResponse> PerformAuthenticatedAsync<TResponse>(Func<Task<TResponse>> sendAsync)
        {
            // Overwritten on both paths; the default value is never returned.
            var response = default(TResponse);

            try
            {
                response = await sendAsync();
            }
            catch (RemoteServerException e) when (e.Response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Must run before the retry: the lambda calls GetHeadersAuthenticatedAsync again,
                // and invalidating first makes that call obtain a new token instead of resending
                // the rejected one.
                peerAuthorizationService.InvalidateAccessToken();
                response = await sendAsync();
            }

            return response;
        }

        /// <summary>
        /// Builds a new dictionary for each request from the base headers plus a bearer
        /// Authorization value, so concurrent calls never share or mutate one header set.
        /// </summary>
        private static IReadOnlyDictionary<string, string> GetHeadersAuthenticated(string accessToken) =>
            new Dictionary<string, string>(DefaultHeaders)
            {
                ["Authorization"] = FenriVo.Utility.Net.Http.Authorization.Bearer(accessToken)
            };

        /// <summary>
        /// Awaits the authorization service each time, so every attempt uses whatever token it
        /// currently holds.
        /// </summary>
        private async Task<IReadOnlyDictionary<string, string>> GetHeadersAuthenticatedAsync(CancellationToken cancellationToken) =>
            GetHeadersAuthenticated(await peerAuthorizationService.GetAccessTokenAsync(cancellationToken));

        /// <summary>
        /// Combines the configured host with an API prefix; for example, subPath "diagnostics"
        /// gives path "api/v1/diagnostics", or "publicapi/v1/diagnostics" when isPublicApi is true,
        /// which no caller here passes. A null subPath leaves the path empty.
        /// </summary>
        private Uri GetManagementServerUri(
            string subPath = null,
            string query = null,
            string fragment = null,
            bool isPublicApi = false)
        {
            var apiType = isPublicApi ? "publicapi" : "api";

            // The port is not set, so the https default applies; query "limit=100" appears as
            // "?limit=100", and null query or fragment are simply omitted.
            return new UriBuilder
            {
                Scheme = "https",
                Host = registrationConfiguration.ManagementServer,
                Path = subPath != null
                    ? $"{apiType}/v1/{subPath}"
                    : null,
                Query = query,
                Fragment = fragment
            }.Uri;
        }
    }
}
