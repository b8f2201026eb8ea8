using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using FenriVo.AspNetCore.Tasks;
using FenriVo.Utility.Contracts;

namespace FenriVo.AspNetCore.Middleware
{
    /// <summary>
    /// Middleware to trigger recurring jobs.
    /// </summary>
    public sealed class RecurringJobTrigger
    {
        private readonly RequestDelegate next;
        private readonly IRecurringJobManager recurringJobManager;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="next">
        /// The next <see cref="RequestDelegate" />.
        /// </param>
        /// <param name="recurringJobManager">
        /// A recurring job manager instance.
        /// </param>
        public RecurringJobTrigger(RequestDelegate next, IRecurringJobManager recurringJobManager)
        {
            Contract.Requires<ArgumentNullException>(next != null);
            Contract.Requires<ArgumentNullException>(recurringJobManager != null);

            this.next = next;
            this.recurringJobManager = recurringJobManager;
        }

        /// <summary>
        /// Executes the middleware.
        /// </summary>
        /// <param name="context">
        /// The current <see cref="HttpContext" />.
        /// </param>
        /// <returns>
        /// A task that represents the exeuction of this middleware.
        /// </returns>
        public async Task InvokeAsync(HttpContext context)
        {
            Contract.Requires<ArgumentNullException>(context != null);

            // Due jobs run to completion before the request moves on.
            await recurringJobManager.RunJobsAsync();
            await next(context);
        }
    }
}
