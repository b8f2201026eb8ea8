/*
 * Peer authorization extends the access-token source with user-id lookup and the processing of
 * retrieved authorization data. Peer registration reports its progress through RegistrationStatus
 * and three events, and runs a loop started by StartRegistrationLoopAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.SmartClient.Shared.Logic.Http;

namespace FenriVo.SmartClient.Shared.Logic.Peer;

public interface IPeerAuthorizationService : IAccessTokenSource
{
    AuthorizationRetrievalInformation GetAuthorizationRetrievalInformation();

    /// <summary>
    /// FindUserIdAsync may yield null, while GetUserIdAsync returns a Guid outright. A caller
    /// choosing between them decides how a missing id is handled.
    /// </summary>
    Task<Guid?> FindUserIdAsync(CancellationToken cancellationToken);

    Task<Guid> GetUserIdAsync(CancellationToken cancellationToken);

    Task<bool> ProcessRetrievedAuthorizationDataAsync(string authorizationData, CancellationToken cancellationToken);
}

public enum RegistrationStatus
{
    /// <summary>
    /// NotRegistered is 0, so a default RegistrationStatus reads as not registered.
    /// </summary>
    NotRegistered = 0,
    Registering = 1,
    Registered = 2,
    Reregistering = 3,
    RegistrationFailed = 4,
}
public interface IPeerRegistrationService
{
    event Events.EventHandler<IPeerRegistrationService, EventArgs> RegistrationStarted;
    event Events.EventHandler<IPeerRegistrationService, EventArgs> RegistrationCompleted;
    event Events.EventHandler<IPeerRegistrationService, EventArgs> RegistrationFailed;
    
    RegistrationStatus RegistrationStatus { get; }
    
    Task StartRegistrationLoopAsync(CancellationToken cancellationToken);

    Task ForceReRegistrationAsync();

    Task ResetLocationAsync();

    Task UpdateLocationAsync(string locationId);
}
