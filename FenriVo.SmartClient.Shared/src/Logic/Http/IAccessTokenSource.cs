using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Logic.Events;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IAccessTokenSource
{
    /// <summary>
    ///     Event that notifies users that the value of <see cref="HasAccessToken"/> changes.
    /// </summary>
    event Events.EventHandler<IAccessTokenSource, EventArgs> HasAccessTokenChanged;
    
    /// <summary>
    ///     Returns true if an access token is available and the client is considered authorized.
    /// </summary>
    bool HasAccessToken { get; }
    
    /// <summary>
    ///     If an access token is available, removes the token, setting <see cref="HasAccessToken"/> to false and
    ///     triggering the <see cref="HasAccessTokenChanged"/> event.
    /// </summary>
    Task InvalidateAccessTokenAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Returns the current token; callers should expect it to fail or refresh when HasAccessToken
    /// is false.
    /// </summary>
    Task<string> GetAccessTokenAsync(CancellationToken cancellationToken);
}
