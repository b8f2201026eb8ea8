using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Diagnostics;

namespace FenriVo.AspNetCore.Filters
{
    using System.IO;

    /// <summary>
    /// A filter that removes trailing zeros from the body.
    /// </summary>
    public sealed class TrailingZeroBodyFilter : Attribute, IResourceFilter
    {
        private readonly ILogger logger;
        private static readonly char Zero = '\0';

        /// <summary>
        /// Initializes the filter
        /// </summary>
        /// <param name="loggerFactory">>The <see cref="ILoggerFactory"/> to use for logging</param>
        public TrailingZeroBodyFilter(ILoggerFactory loggerFactory)
        {
            Contract.Requires<ArgumentNullException>(loggerFactory != null);

            this.logger = loggerFactory.CreateLogger<TrailingZeroBodyFilter>();
        }

        /// <inheritdoc />
        public void OnResourceExecuting(ResourceExecutingContext context)
        {
            Argument.Assert<ArgumentNullException>(() => context != null);

            var request = context.HttpContext.Request;

            // read the whole body, remove any trailing zeros from its end
            using (var body = new MemoryStream())
            {
                // The whole body is read into memory as bytes, without a synchronous read that the
                // server may forbid, so empty bodies give no bytes and pass through unchanged.
                request.Body.CopyToAsync(body).GetAwaiter().GetResult();
                var oldBody = body.ToArray();
                // Only zero bytes at the end are removed; zeros in the middle of the body stay.
                var newLength = oldBody.Length;
                while (newLength > 0 && oldBody[newLength - 1] == Zero)
                {
                    newLength--;
                }

                if (oldBody.Length > newLength)
                {
                    this.logger.LogDebug("Removed trailing zeros from body!");
                }

                // The bytes are kept as they came, whatever their encoding, and replace the
                // original stream, so later stages read from the start of this stream.
                request.Body = new MemoryStream(oldBody, 0, newLength);
            }
        }

        /// <inheritdoc />
        public void OnResourceExecuted(ResourceExecutedContext context)
        {
        }
    }
}
