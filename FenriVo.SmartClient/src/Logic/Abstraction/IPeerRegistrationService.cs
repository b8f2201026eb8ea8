/*
 * Registers a peer: an async call takes an IP address and a PeerLocation and yields an IPAddress,
 * alongside an access-token flag and its change event.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Logic.Events;
using FenriVo.SmartClient.Logic.Implementation;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IPeerRegistrationService
    {
        bool HasAccessToken { get; }

        Task<IPAddress> RegisterAsync(IPAddress registeredIPAddress, PeerLocation location,
            CancellationToken cancellationToken);

        event EventHandler<IPeerRegistrationService, System.EventArgs> HasAccessTokenChanged;
    }
}
