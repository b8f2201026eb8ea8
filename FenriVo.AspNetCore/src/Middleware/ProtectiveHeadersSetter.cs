using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Net.Http;

namespace FenriVo.AspNetCore.Middleware
{
    /// <summary>
    /// Middleware for setting protective HTTP headers.
    /// </summary>
    public sealed class ProtectiveHeadersSetter
    {
        private readonly RequestDelegate next;
        private readonly ILogger logger;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="next">
        /// The next <see cref="RequestDelegate" />.
        /// </param>
        /// <param name="loggerFactory">
        /// A <see cref="ILoggerFactory" /> instance.
        /// </param>
        public ProtectiveHeadersSetter(RequestDelegate next, ILoggerFactory loggerFactory)
        {
            Contract.Requires<ArgumentNullException>(next != null);
            Contract.Requires<ArgumentNullException>(loggerFactory != null);

            this.next = next;

            logger = loggerFactory.CreateLogger<ProtectiveHeadersSetter>();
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

            var response = context.Response;
            response.OnStarting(() =>
            {
                logger.LogDebug("Adding protective HTTP headers...");

                // Add throws if a later component already set one of these headers.
                response.Headers.Add("Cache-Control", CacheControl.NoStore);
                response.Headers.Add("Strict-Transport-Security", StrictTransportSecurity.IncludeSubDomains(TimeSpan.FromDays(365)));
                response.Headers.Add("X-XSS-Protection", XssProtection.Block);
                response.Headers.Add("X-Content-Type-Options", ContentTypeOptions.NoSniff);
                return Task.CompletedTask;
            });

            await next(context);
        }
    }
}
