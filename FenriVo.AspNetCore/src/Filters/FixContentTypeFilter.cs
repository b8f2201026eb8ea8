/*
 * Forces the request's Content-Type header to one configured value before model binding, so input
 * formatters are chosen by that value and not by what the client sent. The constructor keeps the
 * value and a logger. OnResourceExecuting logs a debug message when the header is missing or lacks
 * the value, then replaces it in every case.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Diagnostics;

namespace FenriVo.AspNetCore.Filters
{
    /// <summary>
    /// A filter that fixes the content type
    /// </summary>
    public sealed class FixContentTypeFilter : Attribute, IResourceFilter
    {
        private readonly string contentType;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes the filter with the specified content type
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="loggerFactory"></param>
        public FixContentTypeFilter(string contentType, ILoggerFactory loggerFactory)
        {
            Contract.Requires<ArgumentNullException>(contentType != null);
            Contract.Requires<ArgumentNullException>(loggerFactory != null);

            this.contentType = contentType;

            this.logger = loggerFactory.CreateLogger<FixContentTypeFilter>();
        }

        /// <inheritdoc />
        public void OnResourceExecuting(ResourceExecutingContext context)
        {
            Argument.Assert<ArgumentNullException>(() => context != null);

            var headers = context.HttpContext.Request.Headers;

            // Header values are compared whole, so "application/json; charset=utf-8" does not
            // equal "application/json" and is logged as wrong.
            if (!headers.ContainsKey("Content-Type"))
            {
                logger.LogDebug($"Fixing missing content-type header => '{contentType}'");
            }
            else if (!headers["Content-Type"].Contains(contentType))
            {
                logger.LogDebug($"Fixing wrong content-type header '{headers["Content-Type"]}' => '{contentType}'");
            }

            // Add throws on an existing key, so the header is removed first; extra values are
            // dropped even when one already matched.
            headers.Remove("Content-Type");
            headers.Add("Content-Type", contentType);
        }

        /// <inheritdoc />
        public void OnResourceExecuted(ResourceExecutedContext context)
        {
        }
    }
}
