/*
 * Logs each request and its response at debug level, running the rest of the pipeline between the
 * two. InvokeAsync first logs the path, headers, query and body, then replaces the request body
 * with an in-memory copy so later middleware can still read it. LogResponse then swaps the
 * response body for a memory buffer, runs the next delegate, logs the status, headers and buffered
 * text, and copies the bytes to the original stream. The next delegate runs only inside
 * LogResponse, so the two calls must stay in this order.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using FenriVo.Utility.Contracts;

namespace FenriVo.AspNetCore.Middleware
{
    /// <summary>
    /// Middleware for dumping requests and responses.
    /// </summary>
    public sealed class RequestDumper
    {
        /// <summary>
        /// Bytes per hex-dump row; each byte takes three characters in the hex column and one in
        /// the character column.
        /// </summary>
        private const int HexDumpRowLength = 16;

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
        public RequestDumper(RequestDelegate next, ILoggerFactory loggerFactory)
        {
            Contract.Requires<ArgumentNullException>(next != null);
            Contract.Requires<ArgumentNullException>(loggerFactory != null);

            this.next = next;

            logger = loggerFactory.CreateLogger<RequestDumper>();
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

            await LogRequest(context);
            await LogResponse(context);
        }

        /// <summary>
        /// Formats bytes as rows of 16: an 8-digit hex offset, two spaces, each byte as two hex
        /// digits and a space padded to 48 characters, a space, then the bytes as characters padded
        /// to 16. For 20 bytes this gives two rows at offsets 00000000 and 00000010, the second
        /// holding four bytes. An empty array gives an empty string.
        /// </summary>
        private static string CreateHexDump(byte[] bytes)
        {
            var hexDump = new StringBuilder();
            
            for (var i = 0; i < bytes.Length; i += HexDumpRowLength)
            {
                var hexBuffer = new StringBuilder();
                var asciiBuffer = new StringBuilder();

                // The second bound stops the last, shorter row at the end of the array; the
                // padding below keeps its character column aligned.
                for (int j = 0; j < HexDumpRowLength && i + j < bytes.Length; j++)
                {
                    byte b = bytes[i + j];
                    hexBuffer.Append(string.Format("{0:X2} ", b));
                    // Control characters, including 0x80 to 0x9F once cast to char, print as a dot
                    // so each row stays on one line.
                    asciiBuffer.Append(char.IsControl((char) b) ? '.' : (char) b);
                }

                var hexBufferString = hexBuffer.ToString().PadRight((HexDumpRowLength * 3));
                var asciiBufferString = asciiBuffer.ToString().PadRight(HexDumpRowLength);

                hexDump.AppendLine(string.Format("{0:X8}  {1} {2}", i, hexBufferString, asciiBufferString));
            }
            
            return hexDump.ToString();
        }

        private async Task LogRequest(HttpContext context)
        {
            var request = context.Request;

            logger.LogDebug($"Request: {request.Path}");
            LogHeaders(request.Headers);
            LogQuery(request.Query);
            await LogRequestBody(request);
        }

        private async Task LogResponse(HttpContext context)
        {
            var response = context.Response;
            using (var buffer = new MemoryStream())
            {
                var body = response.Body;
                // Everything later middleware writes lands in this buffer, so it can be read back
                // before it reaches the client.
                response.Body = buffer;

                try
                {
                    await next(context);
                }
                finally
                {
                    // The original stream is restored even if the pipeline throws; the exception
                    // then propagates and nothing buffered is logged or sent.
                    response.Body = body;
                }

                buffer.Position = 0;

                using (var reader = new StreamReader(buffer))
                {
                    logger.LogDebug($"Response: {response.StatusCode}");
                    LogHeaders(response.Headers);
                    logger.LogDebug("Body\r\n" + reader.ReadToEnd() + "\r\n");

                    // ReadToEnd left the position at the end, so it is rewound before the bytes
                    // are copied to the original body.
                    buffer.Position = 0;
                    await buffer.CopyToAsync(body);
                    response.Body = body;
                }
            }
        }

        private void LogHeaders(IHeaderDictionary headers)
        {
            logger.LogDebug("Headers");

            foreach (var pair in headers)
                logger.LogDebug($"'{pair.Key}' = '{pair.Value}'");
        }

        private void LogQuery(IQueryCollection query)
        {
            logger.LogDebug("Query");

            foreach (var pair in query)
                logger.LogDebug($"'{pair.Key}' = '{pair.Value}'");
        }

        private async Task LogRequestBody(HttpRequest request)
        {
            // Form bodies are hex-dumped rather than decoded as text.
            if (request.HasFormContentType)
            {
                using (var buffer = new MemoryStream())
                {
                    await request.Body.CopyToAsync(buffer);
                    var bytes = buffer.ToArray();
                    logger.LogDebug($"Form ({bytes.Length} bytes)\r\n{CreateHexDump(bytes)}\r\n");
                    // The consumed stream is replaced by a new one at position zero holding the
                    // same bytes, so model binding can read the body again.
                    request.Body = new MemoryStream(bytes);
                }
            }
            else
            {

                // Other bodies are read whole into memory and logged as UTF-8 text; the original
                // bytes are passed on in a rewindable copy.
                using (var buffer = new MemoryStream())
                {
                    await request.Body.CopyToAsync(buffer);
                    var bytes = buffer.ToArray();
                    logger.LogDebug("Body\r\n" + Encoding.UTF8.GetString(bytes) + "\r\n");
                    request.Body = new MemoryStream(bytes);
                }
            }
        }
    }
}
