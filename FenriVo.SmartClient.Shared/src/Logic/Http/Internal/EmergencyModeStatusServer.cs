using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

/// <summary>
/// Gets emergency mode status of a peer server on Multisite network.
/// </summary>
internal sealed class EmergencyModeStatusServer : IEmergencyModeStatusServer
{
    /// <summary>
    /// Default timeout for requests.
    /// </summary>
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// HTTP service.
    /// </summary>
    private readonly HttpService httpService;

    /// <summary>
    /// Initialize emergency mode status server.
    /// </summary>
    /// <param name="httpService">Http service.</param>
    public EmergencyModeStatusServer(HttpService httpService)
    {
        this.httpService = httpService;
    }

    /// <inheritdoc/>
    public Task<EmergencyModeStatusResponse> SendEmergencyModeStatusRequestAsync(
        Uri statusUrl,
        EmergencyModeStatusUriHeaderResponse authorizationHeader,
        CancellationToken cancellationToken)
    {
        statusUrl.ThrowIfNull(nameof(statusUrl));
        authorizationHeader.ThrowIfNull(nameof(authorizationHeader));

        // The peer's authorization header is passed through as given by the status response, with
        // no change to name or value.
        IReadOnlyDictionary<String, String> headers = new HeaderBuilder()
            .Add(authorizationHeader.Name, authorizationHeader.Value)
            .Build();

        // A fixed ten-second timeout keeps an unreachable peer from stalling the emergency mode
        // check.
        return this.httpService.GetAsync<EmergencyModeStatusResponse>(statusUrl, MediaTypeConfigurations.JsonMediaTypeConfiguration, headers, DefaultTimeout, cancellationToken);
    }
}
