/*
 * Emergency-mode state with a change event: IsEmergencyMode and its end date are read here, status
 * retrieval runs as a cancellable task, and a temporary mode can be switched on directly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Logic.Events;

namespace FenriVo.SmartClient.Shared.Logic.EmergencyMode;

public interface IEmergencyModeService
{
    event Events.EventHandler<IEmergencyModeService, EventArgs> EmergencyModeChanged;

    bool IsEmergencyMode { get; }

    EmergencyModeEndDate EmergencyModeEndDate { get; }

    Task StartEmergencyModeStatusRetrievalAsync(CancellationToken cancellationToken);
    
    void EnableTemporaryEmergencyMode();
}
