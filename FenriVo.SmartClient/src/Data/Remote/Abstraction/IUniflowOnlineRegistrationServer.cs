namespace FenriVo.SmartClient.Data.Remote.Abstraction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Data.Remote.Model;

    /// <summary>
    /// Wrapper for synchronous UniFLOW Online server API that doesn't require authentication
    /// </summary>
    [PublicAPI("Wrapper for synchronous UniFLOW Online server API that doesn't require authentication")]
    public interface IUniflowOnlineRegistrationServer
    {
        /// <summary>Gets the base URI of the UniFLOW Online server</summary>
        Uri BaseUri { get; }

        /// <summary>
        /// Sends a silent peer registration request containing the provided information.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="forceGetUser">Determines whether registration of installer id shall be forced</param>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// Returns an instance of the <see cref="AuthorizationResponse"/>.
        /// </returns>
        /// <remarks>
        /// Not publicly usable in IPP-only mode; is restricted to domain default.
        /// </remarks>
        Task<AuthorizationResponse> SendSilentRegistrationRequestAsync(string code, string signature, bool forceGetUser, SilentRegistrationRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Sends the refresh authorization request containing the provided information
        /// </summary>
        Task<AuthorizationResponse> SendRefreshAuthorizationRequestAsync(string accessToken, CancellationToken cancellationToken);
    }
}
