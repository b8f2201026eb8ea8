using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Diagnostics;

namespace FenriVo.AspNetCore.Filters
{
    using System.IO;
    using System.Text;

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
            using (var reader = new StreamReader(request.Body))
            {
                // The whole body is read into memory as text, so empty bodies give an empty string
                // and pass through unchanged.
                var oldBody = reader.ReadToEnd();
                // Only '\0' characters at the end are removed; zeros in the middle of the body
                // stay.
                var newBody = oldBody.TrimEnd(Zero);

                if (oldBody.Length > newBody.Length)
                {
                    this.logger.LogDebug("Removed trailing zeros from body!");
                }

                // The new body is always re-encoded as UTF-8 and replaces the original stream,
                // which the reader has already consumed and disposed, so later stages read from
                // the start of this stream.
                request.Body = new MemoryStream(Encoding.UTF8.GetBytes(newBody));
            }
        }

        /// <inheritdoc />
        public void OnResourceExecuted(ResourceExecutedContext context)
        {
        }
    }
}
