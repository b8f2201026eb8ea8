/*
 * Runs a background loop, started by the constructor, that checks a thread-safe job queue with the
 * given listener every 100 ms until the token is cancelled. Each pass awaits CheckQueueAsync and
 * then the delay. To shut down, the owner cancels the token and then awaits
 * WaitForCancellationCompletionAsync.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed partial class JobQueue
    {
        private readonly CancellationToken cancellationToken;
        private readonly ConcurrentQueue<IJob> queue = new ConcurrentQueue<IJob>();
        private Task listenerTask;

        public JobQueue(Func<IJob, Task> listener, CancellationToken cancellationToken)
        {
            listener.ThrowIfNull(nameof(listener));
            this.cancellationToken = cancellationToken;
            // Because ListenAsync yields first, the constructor returns before the loop starts
            // running.
            listenerTask = ListenAsync(listener);
        }

        /// <summary>
        /// Set once the loop has started and never reset in this code.
        /// </summary>
        public bool IsListening { get; private set; }

        /// <summary>
        /// The queue is thread-safe, so jobs are added without a lock while the listener reads them on
        /// another thread.
        /// </summary>
        public void Submit(IJob job)
        {
            queue.Enqueue(job);
        }

        public async Task WaitForCancellationCompletionAsync()
        {
            // If the loop has not yet set IsListening, this returns at once without waiting.
            if (IsListening)
            {
                try
                {
                    await listenerTask;
                }
                catch (OperationCanceledException)
                {
                    /* Ignored */
                }
            }
        }

        private async Task ListenAsync(Func<IJob, Task> listener)
        {
            await Task.Yield();

            IsListening = true;

            while (!cancellationToken.IsCancellationRequested)
            {
                await CheckQueueAsync(listener);

                // On cancellation the delay throws OperationCanceledException; this usually ends
                // the loop and is swallowed in WaitForCancellationCompletionAsync.
                await Task.Delay(100, cancellationToken);
            }
        }
    }
}
