using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Formatters;
using FenriVo.Utility.Collections;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Diagnostics;

namespace FenriVo.AspNetCore.Formatters
{
    /// <summary>
    /// Formatter for reading raw bytes as request body.
    /// </summary>
    /// <seealso cref="InputFormatter" />
    public sealed class RawInputFormatter : InputFormatter
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public RawInputFormatter()
        {
            // Without arguments only application/octet-stream bodies are accepted.
            SupportedMediaTypes.Add("application/octet-stream");
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public RawInputFormatter(string[] supportedMediaTypes)
        {
            Contract.Requires<ArgumentNullException>(supportedMediaTypes != null);

            // An empty array leaves no supported media types, so this formatter never matches.
            SupportedMediaTypes.AddRange(supportedMediaTypes);
        }

        /// <summary>
        /// Called during deserialization to read the request body.
        /// </summary>
        /// <param name="context">
        /// The <see cref="InputFormatterContext" />.
        /// </param>
        /// <returns>
        /// A task that reads the value.
        /// </returns>
        public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context)
        {
            Argument.Assert<ArgumentNullException>(() => context != null);

            try
            {
                using (var buffer = new MemoryStream())
                {
                    // The whole body is buffered in memory before binding, with no size limit
                    // applied here.
                    await context.HttpContext.Request.Body.CopyToAsync(buffer);
                    return InputFormatterResult.Success(buffer.ToArray());
                }
            }
            catch
            {
                // Any read failure is reported as a binding failure instead of an exception.
                return InputFormatterResult.Failure();
            }
        }
    }
}
