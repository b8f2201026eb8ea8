/*
 * Lets a caller await the next RegistrationCompleted event of a registration service, with
 * cancellation support.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer;

using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Utility.System;

public static class PeerRegistrationServiceExtensions
{
    public static async Task NextRegistrationSucceededAsync(this IPeerRegistrationService peerRegistrationService,
                                                            CancellationToken cancellationToken)
    {
        peerRegistrationService.ThrowIfNull(nameof(peerRegistrationService));
        // An already-cancelled token throws here, before anything is subscribed.
        cancellationToken.ThrowIfCancellationRequested();

        var registrationCompleted = new TaskCompletionSource();
        void OnRegistrationCompleted(IPeerRegistrationService sender, EventArgs args)
        {
            registrationCompleted.SetResult();
        }

        // Cancelling while waiting cancels the task so the await throws; the registration is
        // disposed when the method returns.
        await using var _ = cancellationToken.Register(() => registrationCompleted.SetCanceled(cancellationToken));

        // Only completions raised after this subscription are seen; one that already happened is
        // missed.
        peerRegistrationService.RegistrationCompleted += OnRegistrationCompleted;
        try
        {
            await registrationCompleted.Task.ConfigureAwait(false);
        }
        finally
        {
            // Runs on both completion and cancellation, so the service keeps no reference to the
            // handler.
            peerRegistrationService.RegistrationCompleted -= OnRegistrationCompleted;
        }
    }
}
