using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using FenriVo.Utility.Contracts;

namespace FenriVo.AspNetCore.Tasks
{
    /// <summary>
    /// Recurring job.
    /// </summary>
    /// <seealso cref="IRecurringJob" />
    internal sealed class RecurringJob<TService> : IRecurringJob
    {
        private readonly string name;
        private readonly Func<TService, Task> job;
        private readonly TimeSpan interval;
        private readonly ILogger logger;

        private DateTime nextRun;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">
        /// The name of this recurring job.
        /// </param>
        /// <param name="job">
        /// The job to execute.
        /// </param>
        /// <param name="interval">
        /// Interval on how often the job should be invoked.
        /// </param>
        /// <param name="logger">
        /// A <see cref="ILogger" /> instance.
        /// </param>
        public RecurringJob(string name, Func<TService, Task> job, TimeSpan interval, ILogger logger)
        {
            Contract.Requires<ArgumentNullException>(name != null);
            Contract.Requires<ArgumentNullException>(job != null);
            Contract.Requires<ArgumentException>(interval > TimeSpan.Zero);
            Contract.Requires<ArgumentNullException>(logger != null);

            this.name = name;
            this.job = job;
            this.interval = interval;
            this.logger = logger;

            // The first run is one interval after registration, not immediately.
            nextRun = DateTime.UtcNow + interval;
        }

        /// <summary>
        /// Runs this recurring job by checking if it has to be invoked, and if invoking this job asynchronously.
        /// </summary>
        /// <returns>
        /// A task that represents the running of the recurring job.
        /// </returns>
        public async Task RunAsync(IServiceProvider serviceProvider)
        {
            // Check if we needs to run
            if (DateTime.UtcNow < nextRun)
                return;

            // The next run is scheduled before the job starts, so a slow or failing job does not
            // shift later runs, and a trigger arriving mid-run sees it as not due.
            nextRun = DateTime.UtcNow + interval;

            // Run job
            try
            {
                logger.LogDebug($"Running recurring job '{name}'...");

                // Each run gets its own scope so scoped services are created for the run and
                // disposed when it ends.
                using (var scope = serviceProvider.CreateScope())
                {
                    // GetService returns null for an unregistered type, so the job may receive
                    // null.
                    var service = scope.ServiceProvider.GetService<TService>();

                    await job(service);
                }

                logger.LogDebug($"Successfully finished recurring job '{name}'.");
            }
            catch (Exception ex)
            {
                logger.LogError($"Recurring job '{name} failed: {ex.Message}");
                logger.LogDebug($"Details: {ex}");
            }
        }
    }
}
