using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using FenriVo.Utility.Contracts;

namespace FenriVo.AspNetCore.Middleware
{
    /// <summary>
    /// Middleware for exception handling.
    /// </summary>
    public sealed class ExceptionHandler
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
        public ExceptionHandler(RequestDelegate next, ILoggerFactory loggerFactory)
        {
            Contract.Requires<ArgumentNullException>(next != null);
            Contract.Requires<ArgumentNullException>(loggerFactory != null);

            this.next = next;

            logger = loggerFactory.CreateLogger<ExceptionHandler>();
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

            try
            {
                // Only exceptions thrown by later middleware are caught here.
                await next(context);
            }
            catch (Exception ex)
            {
                logger.LogError($"Error: {ex.Message}");
                logger.LogDebug($"Details: {ex}");

                // Reset response
                context.Response.Clear();
                context.Response.StatusCode = StatusCodes.Status500InternalServerError; // Internal Server Error
            }
        }
    }
}
