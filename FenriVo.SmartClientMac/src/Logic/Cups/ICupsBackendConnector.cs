/*
 * Contract for asynchronously starting a receiver, given a cancellation token.
 */
namespace FenriVo.SmartClientMac.Logic.Cups;

internal interface ICupsBackendConnector
{
    Task StartReceiverAsync(CancellationToken cancellationToken);
}
