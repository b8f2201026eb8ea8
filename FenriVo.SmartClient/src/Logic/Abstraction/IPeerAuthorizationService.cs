namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using FenriVo.SmartClient.Data.Remote.Abstraction;

    /// <summary>
    /// Provides authorization functionality.
    /// </summary>
    public interface IPeerAuthorizationService : IAccessTokenSource
    {
        /// <summary>
        /// Gets a URL that users can access in their browser to authorize SMARTClient
        /// </summary>
        string AuthorizationUrl { get; }

        /// <summary>
        /// Searches all known user accounts for the service account
        /// </summary>
        Task<Guid?> FindUserIdAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Obtains the Uniflow Online user ID for the service account
        /// </summary>
        Task<Guid> GetUserIdAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Try to interpret the authorization response from a uri's url component
        /// </summary>
        bool RetrievedAuthorizationResponse(string authorizationData);
    }
}
