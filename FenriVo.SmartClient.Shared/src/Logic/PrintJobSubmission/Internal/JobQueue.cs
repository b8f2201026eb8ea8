/*
 * Feeds print jobs to a single consumer. Submit enqueues from any thread. One StartListenAsync
 * loop wakes every 100 ms, takes at most one job per pass and awaits the listener before looking
 * again, so jobs are handled one at a time in submission order. IsListening rejects a second
 * listener while the loop runs and is cleared when the loop ends, whether normally or by an
 * exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

internal sealed class JobQueue
{
    /// <summary>
    /// Thread-safe; submission and listening share it without locking.
    /// </summary>
    private readonly ConcurrentQueue<IJob> queue = new();

    public bool IsListening { get; private set; }

    public void Submit(IJob job)
    {
        job.ThrowIfNull(nameof(job));
        queue.Enqueue(job);
    }

    public async Task StartListenAsync(Func<IJob, CancellationToken, Task> listener, CancellationToken cancellationToken)
    {
        if (IsListening)
        {
            throw new InvalidOperationException($"Queue can only be listened to once.");
        }

        IsListening = true;
        await ListenAsync(listener, cancellationToken);
    }

    private async Task ListenAsync(Func<IJob, CancellationToken, Task> listener, CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // A cancellation thrown here or by the listener is swallowed below, and the
                    // while condition then ends the loop. Any other exception from the listener
                    // leaves the loop and reaches the StartListenAsync caller.
                    await Task.Delay(100, cancellationToken);

                    if (queue.TryDequeue(out var job))
                    {
                        await listener(job, cancellationToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    // cancellationToken is canceled or task is scheduled for cancellation,
                    // but currently awaited listener task must run to completion
                }
            }
        }
        finally
        {
            IsListening = false;
        }
    }
}
