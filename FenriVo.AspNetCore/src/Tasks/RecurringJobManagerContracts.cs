/*
 * Declares the preconditions for IRecurringJobManager, as the attribute ties this class to that
 * interface. Both AddJob overloads need a non-null job and a strictly positive interval;
 * RunJobsAsync has none.
 */
using System;
using System.Threading.Tasks;
using FenriVo.Utility.Contracts;

namespace FenriVo.AspNetCore.Tasks
{
    /// <summary>
    /// Contracts for <see cref="RecurringJobManager" />.
    /// </summary>
    /// <seealso cref="IRecurringJobManager" />
    [ContractClassFor(typeof(IRecurringJobManager))]
    public abstract class RecurringJobManagerContracts : IRecurringJobManager
    {
        public void AddJob<TService>(Func<TService, Task> job, TimeSpan interval)
        {
            Contract.Requires<ArgumentNullException>(job != null);
            // TimeSpan.Zero or a negative interval fails this check, while a single tick passes.
            Contract.Requires<ArgumentException>(interval > TimeSpan.Zero);
        }

        public void AddJob<TService>(string name, Func<TService, Task> job, TimeSpan interval)
        {
            // Only the named overload checks the name, since the other one takes no name argument.
            Contract.Requires<ArgumentNullException>(name != null);
            Contract.Requires<ArgumentNullException>(job != null);
            Contract.Requires<ArgumentException>(interval > TimeSpan.Zero);
        }

        public Task RunJobsAsync()
        {
            return default;
        }
    }
}
