/*
 * Registration calls against BaseUri, each returning an AuthorizationResponse.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

// ReSharper disable ArrangeTypeModifiers
namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IUniflowOnlineRegistrationServer
{
    Uri BaseUri { get; }

    /// <summary>
    /// Silent registration sends a code and a signature alongside the request body, and passes
    /// forceGetUser through as a flag.
    /// </summary>
    Task<AuthorizationResponse> SendSilentRegistrationRequestAsync(string code, string signature, bool forceGetUser,
        SilentRegistrationRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Refresh uses an existing access token instead of a code and signature.
    /// </summary>
    Task<AuthorizationResponse>
        SendRefreshAuthorizationRequestAsync(string accessToken, CancellationToken cancellationToken);
}
