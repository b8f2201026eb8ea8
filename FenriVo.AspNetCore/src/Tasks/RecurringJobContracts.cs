/*
 * Declares the precondition for IRecurringJob.RunAsync, as the attribute ties this class to that
 * interface: the service provider passed in must not be null.
 */
using System;
using System.Threading.Tasks;
using FenriVo.Utility.Contracts;

namespace FenriVo.AspNetCore.Tasks
{
    /// <summary>
    /// Contracts for <see cref="RecurringJob{TService}" />.
    /// </summary>
    /// <seealso cref="IRecurringJob" />
    [ContractClassFor(typeof(IRecurringJob))]
    internal abstract class RecurringJobContracts : IRecurringJob
    {
        public Task RunAsync(IServiceProvider serviceProvider)
        {
            Contract.Requires<ArgumentNullException>(serviceProvider != null);
            
            return default;
        }
    }
}
