using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using FenriVo.Utility.Contracts;

namespace FenriVo.AspNetCore.Middleware
{
    /// <summary>
    /// Middleware for setting response content length header.
    /// </summary>
    public sealed class ResponseContentLengthSetter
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
        public ResponseContentLengthSetter(RequestDelegate next, ILoggerFactory loggerFactory)
        {
            Contract.Requires<ArgumentNullException>(next != null);
            Contract.Requires<ArgumentNullException>(loggerFactory != null);

            this.next = next;

            logger = loggerFactory.CreateLogger<ResponseContentLengthSetter>();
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

            await next(context);

            var response = context.Response;
            // Only set when the body stream can report a length and no length was set already;
            // zero-length bodies are left alone.
            if (response.Body.CanSeek && response.Body.Length > 0 && !response.Headers.ContainsKey("Content-Length"))
            {
                logger.LogDebug("Setting content length header...");

                response.Headers.Add("Content-Length", response.Body.Length.ToString());
            }
        }
    }
}
