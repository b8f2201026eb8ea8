using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using FenriVo.Utility.Contracts;

namespace FenriVo.AspNetCore.Middleware
{
    /// <summary>
    /// Middleware for setting <see cref="HttpContext.Items" /> trace identifier.
    /// </summary>
    public sealed class HttpContextItemsTraceIdentifierSetter
    {
        private readonly RequestDelegate next;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="next">
        /// The next <see cref="RequestDelegate" />.
        /// </param>
        public HttpContextItemsTraceIdentifierSetter(RequestDelegate next)
        {
            Contract.Requires<ArgumentNullException>(next != null);

            this.next = next;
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

            // Add throws if the key already exists, so this middleware must run only once per
            // request.
            context.Items.Add("TraceIdentifier", context.TraceIdentifier);

            await next(context);
        }
    }
}
