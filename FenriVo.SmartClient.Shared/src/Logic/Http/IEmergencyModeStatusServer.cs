/*
 * Asks an emergency-mode status endpoint for its status. The caller supplies the full URL and the
 * authorization header object rather than a base address.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IEmergencyModeStatusServer
{ 
    Task<EmergencyModeStatusResponse> SendEmergencyModeStatusRequestAsync(
        Uri statusUrl, EmergencyModeStatusUriHeaderResponse authorizationHeader,
        CancellationToken cancellationToken);
}
