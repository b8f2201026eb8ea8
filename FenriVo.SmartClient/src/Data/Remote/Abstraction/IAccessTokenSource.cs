namespace FenriVo.SmartClient.Data.Remote.Abstraction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Logic.Events;

    /// <summary>
    /// Provides access tokens
    /// </summary>
    [PublicAPI("A simple access token provider")]
    public interface IAccessTokenSource
    {
        /// <summary>
        /// Gets a value indicating whether peer has an access token
        /// </summary>
        bool HasAccessToken { get; }

        /// <summary>
        /// Event that is fired when peer's HasAccessToken property has changed its value
        /// </summary>
        event EventHandler<IAccessTokenSource, EventArgs> HasAccessTokenChanged;

        /// <summary>
        /// Invalidates the access token, forcing to get a fresh one at next call
        /// </summary>
        void InvalidateAccessToken();

        /// <summary>
        /// Obtains the access token from Uniflow Online
        /// </summary>
        /// <returns>
        /// The access token
        /// </returns>
        Task<string> GetAccessTokenAsync(CancellationToken cancellationToken);
    }
}
