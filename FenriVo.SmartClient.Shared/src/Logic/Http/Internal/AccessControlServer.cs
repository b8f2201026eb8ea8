/*
 * Obtains access tokens by posting caller-supplied form parameters to the token URI held in the
 * authorization configuration and reading an AccessTokenResponse back. Each request carries the
 * fixed X-ClientType header and a ten-second timeout.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

internal sealed class AccessControlServer : IAccessControlServer
{
    private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string>
    {
        { "X-ClientType", "SmartClientForMac"},
    };
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    private readonly IAuthorizationConfiguration authorizationConfiguration;
    private readonly IHttpService httpService;

    public AccessControlServer(IAuthorizationConfiguration authorizationConfiguration, IHttpService httpService)
    {
        authorizationConfiguration.ThrowIfNull(nameof(authorizationConfiguration));
        httpService.ThrowIfNull(nameof(httpService));

        this.authorizationConfiguration = authorizationConfiguration;
        this.httpService = httpService;
    }

    public Task<AccessTokenResponse> RequestAccessTokenAsync(FormDataCollection parameters, CancellationToken cancellationToken)
    {
        // The method is not async, so a null parameters argument or an already cancelled token
        // throws straight to the caller before any request is sent, rather than producing a
        // faulted task.
        parameters.ThrowIfNull(nameof(parameters));
        cancellationToken.ThrowIfCancellationRequested();

        // The extension method is called in its static form, and the token URI is read from
        // configuration on every call.
        return HttpServiceExtensions.PostFormAsync<AccessTokenResponse>(httpService, authorizationConfiguration.TokenUri, parameters, MediaTypeConfigurations.FormAndJsonMediaTypeConfiguration, DefaultHeaders, DefaultTimeout, cancellationToken);
    }
}
