using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace FenriVo.AspNetCore.Tasks
{
    /// <summary>
    /// Manager for recurring jobs.
    /// </summary>
    /// <seealso cref="IRecurringJobManager" />
    internal sealed class RecurringJobManager : IRecurringJobManager
    {
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger logger;

        /// <summary>
        /// Jobs are added without locking, so registration is expected to finish before requests
        /// start triggering runs.
        /// </summary>
        private readonly List<IRecurringJob> jobs = new List<IRecurringJob>();

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="serviceProvider">
        /// The current <see cref="IServiceProvider" />.
        /// </param>
        /// <param name="loggerFactory">
        /// A <see cref="ILoggerFactory" /> instance.
        /// </param>
        public RecurringJobManager(IServiceProvider serviceProvider, ILoggerFactory loggerFactory)
        {
            this.serviceProvider = serviceProvider;

            logger = loggerFactory.CreateLogger<RecurringJobManager>();
        }

        /// <summary>
        /// Adds a recurring job to this manager.
        /// </summary>
        /// <typeparam name="TService">
        /// The service type which can be injected into this recurring job.
        /// </typeparam>
        /// <param name="job">
        /// The job to execute.
        /// </param>
        /// <param name="interval">
        /// Interval on how often the job should be invoked.
        /// </param>
        public void AddJob<TService>(Func<TService, Task> job, TimeSpan interval)
        {
            // Jobs added without a name are logged as "unknown", so several such jobs cannot be
            // told apart in the log.
            AddJob("unknown", job, interval);
        }

        /// <summary>
        /// Adds a recurring job to this manager.
        /// </summary>
        /// <typeparam name="TService">
        /// The service type which can be injected into this recurring job.
        /// </typeparam>
        /// <param name="name">
        /// The name of this recurring job.
        /// </param>
        /// <param name="job">
        /// The job to execute.
        /// </param>
        /// <param name="interval">
        /// Interval on how often the job should be invoked.
        /// </param>
        public void AddJob<TService>(string name, Func<TService, Task> job, TimeSpan interval)
        {
            jobs.Add(new RecurringJob<TService>(name, job, interval, logger));
        }

        /// <summary>
        /// Runs all recurring jobs by checking if a job has to be invoked, and if invoking the job asynchronously.
        /// </summary>
        /// <returns>
        /// A task that represents the running of the recurring jobs.
        /// </returns>
        public Task RunJobsAsync()
        {
            // All jobs are started together and awaited as one; each job checks its own schedule
            // and returns at once when not due.
            return Task.WhenAll(jobs.Select(job => job.RunAsync(serviceProvider)));
        }
    }
}
