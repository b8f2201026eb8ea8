/*
 * Talks to the registration endpoints of the management server named in the registration
 * configuration. Each call builds an https URI under api/v1 or publicapi/v1 and sends it through
 * the typed HttpService helpers as JSON. Every call carries a fixed client-type header and a
 * 10-second timeout and returns the parsed AuthorizationResponse. Silent registration goes to the
 * public API with its code and signature in the query string. Refreshing credentials sends an
 * authorization header built from the access token instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Utility.Net.Http;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    internal sealed class UniflowOnlineRegistrationServer : IUniflowOnlineRegistrationServer
    {
        private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string> { { "X-ClientType", "SmartClientForMac" } };
        /// <summary>
        /// Applies to every call here; when it elapses, the request is cancelled and the
        /// cancellation exception reaches the caller.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10.0);

        private readonly IHttpService httpService;
        private readonly IRegistrationConfiguration registrationConfiguration;

        public UniflowOnlineRegistrationServer(IHttpService httpService, IRegistrationConfiguration registrationConfiguration)
        {
            httpService.ThrowIfNull(nameof(httpService));
            registrationConfiguration.ThrowIfNull(nameof(registrationConfiguration));

            this.httpService = httpService;
            this.registrationConfiguration = registrationConfiguration;
        }

        /// <summary>
        /// With no sub path the Path is null, so this is the server root over https rather than an
        /// API path.
        /// </summary>
        public Uri BaseUri => GetManagementServerUri();

        public async Task<AuthorizationResponse> SendSilentRegistrationRequestAsync(string code, string signature, bool forceGetUser, SilentRegistrationRequest requestContent, CancellationToken cancellationToken)
        {
            code.ThrowIfNull(nameof(code));
            signature.ThrowIfNull(nameof(signature));
            requestContent.ThrowIfNull(nameof(requestContent));
            cancellationToken.ThrowIfCancellationRequested();

            var queryParameters = new QueryParameterCollection();
            queryParameters.Add("code", code);
            queryParameters.Add("signature", signature);
            // The flag is inverted on the wire: forceGetUser true sends
            // canRegisterWithoutUser=false, and false sends true.
            queryParameters.Add("canRegisterWithoutUser", forceGetUser ? "false" : "true");


            return await httpService.PostAsync<SilentRegistrationRequest, AuthorizationResponse>(
                GetManagementServerUri("nativeclientregistration", queryParameters.ToQueryString(), null, isPublicApi : true),
                requestContent,
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                DefaultHeaders,
                DefaultTimeout,
                cancellationToken);
        }

        public async Task<AuthorizationResponse> SendRefreshAuthorizationRequestAsync(string accessToken, CancellationToken cancellationToken)
        {
            accessToken.ThrowIfNull(nameof(accessToken));
            cancellationToken.ThrowIfCancellationRequested();

            return await httpService.GetAsync<AuthorizationResponse>(
                 GetManagementServerUri("registration/newcredentials"),
                 MediaTypeConfigurations.JsonMediaTypeConfiguration,
                 GetHeadersAuthenticated(accessToken),
                 DefaultTimeout,
                 cancellationToken);
        }

        /// <summary>
        /// The shared static headers are copied before Authorization is added, so the token never
        /// enters the DefaultHeaders that other calls use.
        /// </summary>
        private IReadOnlyDictionary<string, string> GetHeadersAuthenticated(string accessToken)
        {
            var headers = DefaultHeaders.ToDictionary(header => header.Key, header => header.Value);
            headers.Add("Authorization", Authorization.Bearer(accessToken));

            return headers;
        }

        private Uri GetManagementServerUri(string subPath = null, string query = null, string fragment = null, bool isPublicApi = false)
        {
            var apiType = isPublicApi ? "publicapi" : "api";
            // No port is given, so the https default applies. For example, subPath
            // registration/newcredentials with isPublicApi false gives the path
            // api/v1/registration/newcredentials. A null subPath leaves the path at the root and
            // drops the version prefix.
            return new UriBuilder("https", registrationConfiguration.ManagementServer) { Path = subPath != null ? $"{apiType}/v1/{subPath}" : null, Query = query, Fragment = fragment }.Uri;
        }
    }
}
