/*
 * Finds the public sign-up URI by asking the authenticated server once for its sign-up
 * configuration and keeping the answer in memory.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.IdentityProviders.Internal;

internal sealed class IdentityProviderService : IIdentityProviderService
{
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
    private readonly NLog.ILogger logger;
    /// <summary>
    /// Cached configuration; null means it has not been fetched yet or the last fetch failed.
    /// </summary>
    private PublicSignUpConfigurationResponse? publicSignUpConfiguration;

    public IdentityProviderService(IUniflowOnlineAuthenticatedServer uniflowOnlineServer, NLog.ILogger logger)
    {
        uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
        logger.ThrowIfNull(nameof(logger));

        this.uniflowOnlineServer = uniflowOnlineServer;
        this.logger = logger;
    }

    public async Task<Uri?> FindPublicSignUpUriAsync(CancellationToken cancellationToken)
    {
        // The ??= keeps a successful result for the life of the service, while a failed fetch
        // leaves null so the next call tries again.
        publicSignUpConfiguration ??= await TryGetPublicSignUpConfigurationInternalAsync(cancellationToken);

        // A URI is returned only when IsEnabled is true; a disabled or missing configuration gives
        // null.
        return publicSignUpConfiguration?.IsEnabled == true
            ? publicSignUpConfiguration?.PublicSignUpUri
            : null;
    }

    private async Task<PublicSignUpConfigurationResponse?> TryGetPublicSignUpConfigurationInternalAsync(CancellationToken cancellationToken)
    {
        try
        {
            return await uniflowOnlineServer.GetPublicSignUpConfigurationAsync(cancellationToken);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // Cancellation passes the filter and propagates; any other failure is logged and turns
            // into null.
            logger.Error(exception, "Unable to retrieve public sign-up configuration catalog: "+ exception.Message);
            return null;
        }
    }
}
