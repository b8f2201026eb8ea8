/*
 * Runs an asynchronous action in a loop on the thread pool, pausing between runs, until the action
 * returns Stop or the caller's token is cancelled. Each iteration creates its own token source
 * linked to the caller's token and publishes it in a field. Interrupt can then cancel just the
 * current run or pause, and the loop starts the next run at once.
 */
using FenriVo.Utility.System;
using NLog;

namespace FenriVo.SmartClient.Shared.Infrastructure.System;



public sealed class PeriodicalTaskRunner {
    /// <summary>
    /// Reschedule and Terminate share the values of Continue and Stop, so either name compares
    /// equal; RetryFast follows Stop and gets the value 2.
    /// </summary>
    public enum Continuation {
        Continue,
        Stop,
        /// <summary>Runs again after the usual pause.</summary>
        Reschedule = Continue,
        /// <summary>Ends the loop.</summary>
        Terminate = Stop,
        /// <summary>Runs again after the short pause <see cref="FastRetryInterval"/>.</summary>
        RetryFast
    }

    public static readonly TimeSpan FastRetryInterval = TimeSpan.FromSeconds(30);



    public delegate Task<Continuation> Action(CancellationToken cancellationToken);



    private readonly TimeSpan interval;
    private readonly Action action;
    private readonly ILogger logger;
    /// <summary>
    /// Volatile because Interrupt reads it from other threads; it is null between iterations, so an
    /// Interrupt at that moment does nothing.
    /// </summary>
    private volatile CancellationTokenSource? iterationCancellation;



    public PeriodicalTaskRunner(TimeSpan interval, Action action, ILogger logger) {
        action.ThrowIfNull(nameof(action));
        logger.ThrowIfNull(nameof(logger));

        this.interval = interval;
        this.action = action;
        this.logger = logger;
    }



    public async Task StartAsync(CancellationToken cancellationToken) {
        await Task.Run(async () => {
            try {
                do {
                    using CancellationTokenSource linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    this.iterationCancellation = linkedCancellation;

                    try {
                        Continuation continuationInstruction = await this.action.Invoke(linkedCancellation.Token);
                        if (continuationInstruction == Continuation.Stop) {
                            return;
                        }

                        // Example: RetryFast waits 30 seconds, while Continue waits the interval
                        // given to the constructor; cancelling the linked token ends either wait
                        // early.
                        await Task.Delay(continuationInstruction == Continuation.RetryFast ? FastRetryInterval : this.interval, linkedCancellation.Token);
                    }
                    catch (OperationCanceledException) { /* interrupted */ }

                    // Cleared before the using disposes the source. After an Interrupt the
                    // caller's token is still uncancelled, so the loop runs the action again with
                    // no pause.
                    this.iterationCancellation = null;
                }
                while (!cancellationToken.IsCancellationRequested);
            }
            catch (OperationCanceledException) { /* stopped */ }
        }, cancellationToken);

        this.logger.Debug("Stopped task runner.");
    }

    public void Interrupt() {
        try {
            // The loop can dispose the source between this read and Cancel; the resulting
            // exception is swallowed.
            this.iterationCancellation?.Cancel();
        }
        catch (ObjectDisposedException) { /* Ignore, might happen due to synchronized access */ }
    }
}
