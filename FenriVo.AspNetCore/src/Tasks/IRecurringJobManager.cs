using System;
using System.Threading.Tasks;

namespace FenriVo.AspNetCore.Tasks
{
    /// <summary>
    /// Defines an interface for managing recurring jobs
    /// </summary>
    public interface IRecurringJobManager
    {
        /// <summary>
        /// Registers a recurring job
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <param name="job"></param>
        /// <param name="interval"></param>
        void AddJob<TService>(Func<TService, Task> job, TimeSpan interval);

        /// <summary>
        /// Registers a recurring job
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <param name="name"></param>
        /// <param name="job"></param>
        /// <param name="interval"></param>
        void AddJob<TService>(string name, Func<TService, Task> job, TimeSpan interval);

        /// <summary>
        /// Queues all registered jobs to run
        /// </summary>
        /// <returns></returns>
        Task RunJobsAsync();
    }
}
