/*
 * Sends registration calls to the management server through the injected HTTP service and returns
 * the deserialized AuthorizationResponse. Both public calls build their URI through
 * GetManagementServerUri. That method first checks the shared connection service and throws an
 * HttpRequestException with status 0 when the service is disabled, so no request leaves while
 * offline. Silent registration posts JSON to the public API with query parameters, while the
 * refresh call sends a GET to the private API with a bearer token. Every request carries the
 * client-type header and a ten-second timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using FenriVo.Utility.Net.Http;
using static FenriVo.Utility.System.ObjectExtensions;
using Authorization = FenriVo.Utility.Net.Http.Authorization;


namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

internal sealed class UniflowOnlineRegistrationServer: IUniflowOnlineRegistrationServer
{
	/// <summary>
	/// Computed on each read, so it follows the configured server and throws while offline, just as
	/// a request would.
	/// </summary>
	public Uri BaseUri => GetManagementServerUri();


	/// <summary>
	/// Sent with every request. The authenticated variant copies these headers and adds
	/// Authorization to the copy.
	/// </summary>
	private static readonly IReadOnlyDictionary<string, string> DefaultHeaders
		= new Dictionary<string, string>
		{
			{ "X-ClientType", "SmartClientForMac" }
		};
	private static readonly TimeSpan DefaultTimeout
		= TimeSpan.FromSeconds(10.0);


	private readonly IUniflowOnlineConnectionService uniflowOnlineConnectionService;
	private readonly IHttpService httpService;
	private readonly IRegistrationConfiguration registrationConfiguration;


	public UniflowOnlineRegistrationServer(
		IUniflowOnlineConnectionService uniflowOnlineConnectionService,
		IHttpService httpService,
		IRegistrationConfiguration registrationConfiguration
	)
	{
		// A null dependency fails here, at construction, rather than on the first request.
		uniflowOnlineConnectionService.ThrowIfNull(nameof(uniflowOnlineConnectionService));
		httpService.ThrowIfNull(nameof(httpService));
		registrationConfiguration.ThrowIfNull(nameof(registrationConfiguration));

		this.uniflowOnlineConnectionService = uniflowOnlineConnectionService;
		this.httpService = httpService;
		this.registrationConfiguration = registrationConfiguration;
	}


	public async Task<AuthorizationResponse> SendSilentRegistrationRequestAsync(
		string code,
		string signature,
		bool forceGetUser,
		SilentRegistrationRequest requestContent,
		CancellationToken cancellationToken
	)
	{
		code.ThrowIfNull(nameof(code));
		signature.ThrowIfNull(nameof(signature));
		requestContent.ThrowIfNull(nameof(requestContent));
		// An already-cancelled token stops the call before any URI is built or any request is
		// sent.
		cancellationToken.ThrowIfCancellationRequested();

		// canRegisterWithoutUser is the inverse of forceGetUser: forceGetUser true sends "false",
		// and false sends "true".
		QueryParameterCollection queryParameters
			= new QueryParameterCollection{
				{ "code", code },
				{ "signature", signature },
				{ "canRegisterWithoutUser", forceGetUser ? "false" : "true" }
			};

		return await this.httpService.PostAsync<SilentRegistrationRequest, AuthorizationResponse>(
				GetManagementServerUri(
					subPath: "nativeclientregistration",
					query: queryParameters.ToQueryString(),
					isPublicApi: true
				),
				requestContent,
				MediaTypeConfigurations.JsonMediaTypeConfiguration,
				DefaultHeaders,
				DefaultTimeout,
				cancellationToken
			);
	}

	public async Task<AuthorizationResponse> SendRefreshAuthorizationRequestAsync(
		string accessToken,
		CancellationToken cancellationToken
	)
	{
		accessToken.ThrowIfNull(nameof(accessToken));
		cancellationToken.ThrowIfCancellationRequested();

		// With no query and isPublicApi false, the path is api/v1/registration/newcredentials. The
		// bearer token authenticates this call in place of a code and signature.
		return await this.httpService.GetAsync<AuthorizationResponse>(
				GetManagementServerUri(
					subPath: "registration/newcredentials"
				),
				MediaTypeConfigurations.JsonMediaTypeConfiguration,
				GetHeadersAuthenticated(accessToken),
				DefaultTimeout,
				cancellationToken
			);
	}


	private IReadOnlyDictionary<string, string>
	GetHeadersAuthenticated(
		string accessToken
	)
	{
		// Copies DefaultHeaders into a new dictionary so the shared static one stays unchanged.
		// The Add behind the initializer succeeds because the copy holds only X-ClientType.
		return new Dictionary<string, string>(DefaultHeaders)
		{
			{ "Authorization", Authorization.Bearer(accessToken) }
		};
	}

	private Uri GetManagementServerUri(
		string? subPath = null,
		string? query = null,
		string? fragment = null,
		bool isPublicApi = false
	)
	{
		// Checked on every URI build, so switching the connection service off or on takes effect
		// from the next call without recreating this class.
		if (!this.uniflowOnlineConnectionService.IsEnabled)
		{
			// Status 0 marks this exception as offline mode, which keeps it apart from a real HTTP
			// failure that carries a server status.
			throw new HttpRequestException(
				"The SmartClient is in Offline mode.",
				inner: default,
				// Use 0 as a distinct marker for Offline Mode exceptions.
				statusCode: ((HttpStatusCode) 0)
			);
		}

		string pathPrefix
			= isPublicApi
			? "publicapi"
			: "api";

		UriBuilder builder = new("https", hostName: this.registrationConfiguration.ManagementServer);
		// With no subPath the path stays at its default, so the URI carries neither the api prefix
		// nor the v1 segment.
		builder.Path = (subPath is not null) ? $"{pathPrefix}/v1/{subPath}" : default;
		builder.Query = query;
		builder.Fragment = fragment;

		return builder.Uri;
	}
}
