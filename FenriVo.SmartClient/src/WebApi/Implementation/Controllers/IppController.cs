/*
 * Accepts IPP requests posted to /ipp, decodes the request body, passes the request to a processor
 * chosen by RequestProcessorFactory, and writes the encoded IPP response straight to the HTTP
 * response. When the enable flag is off, the endpoint answers 404 without reading the body.
 * Failures still produce an IPP response. A BadIppRequestException carries its own response, which
 * is sent with HTTP 200. Any other exception produces a generic ClientErrorBadRequest response
 * sent with HTTP 400.
 */
namespace FenriVo.SmartClient.WebApi.Implementation.Controllers
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using FenriVo.Ipp.Codec;
    using FenriVo.Ipp.Codec.Codec;
    using FenriVo.Ipp.Logic;
    using FenriVo.SmartClient.Data.Configuration.Abstraction;

    /// <summary>
    /// Provides REST API for IPP services.
    /// </summary>
    [Route("/ipp")]
    public sealed class IppController : Controller
    {
        /// <summary>
        /// Flag provider, submission service and logger are set once by the constructor and used
        /// only by RespondAsync.
        /// </summary>
        private readonly IFlagProvider flagProvider;
        private readonly ISubmissionService submissionService;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="IppController"/> class.
        /// </summary>
        /// <param name="flagProvider">The flag provider to access flags.</param>
        /// <param name="submissionService">The submission service to use.</param>
        /// <param name="loggerFactory">The logger factory to use.</param>
        public IppController(
            IFlagProvider flagProvider,
            ISubmissionService submissionService,
            ILoggerFactory loggerFactory)
        {
            this.flagProvider = flagProvider;
            this.submissionService = submissionService;
            this.logger = loggerFactory.CreateLogger<IppController>();
        }

        /// <summary>
        /// Handles IPP request.
        /// </summary>
        /// <returns>Task that represents asynchronous operation.</returns>
        [HttpPost]
        public async Task RespondAsync()
        {
            // The flag is checked before decoding, so a disabled endpoint never consumes the
            // request stream.
            if (!this.CheckEnableFlag())
            {
                this.HttpContext.Response.StatusCode = 404;
                return;
            }

            try
            {
                // The decoder reads the raw request stream and is given the system temporary
                // directory as its DirectoryInfo argument.
                var request =
                    await new IppDecoder(this.Request.Body,
                        new DirectoryInfo(Path.GetTempPath()))
                    .DecodeRequestAsync();

                // The factory picks the processor from the decoded request, and that same request
                // is then processed by it.
                var response = await RequestProcessorFactory.GetProcessor(request, this.submissionService)
                    .ProcessRequestAsync(request);

                // The status code and content type are set before the encoder writes, because
                // headers are sent once the body starts streaming.
                this.HttpContext.Response.StatusCode = 200;
                this.HttpContext.Response.ContentType = "application/ipp";
                await new IppEncoder(this.HttpContext.Response.Body).EncodeResponseAsync(response);

                this.logger.LogDebug($"Request received: \"{request.OperationId}\", " +
                                           $"response sent: \"{response.StatusCode}\"");

                // Closing the body ends the response, since the action returns no MVC result.
                this.HttpContext.Response.Body.Close();
            }
            catch (BadIppRequestException e)
            {
                this.logger.LogError("Invalid request received: BadIppRequestException.");
                // Protocol-level errors are reported in the IPP status of e.Response, while the
                // HTTP status stays 200.
                this.HttpContext.Response.StatusCode = 200;
                this.HttpContext.Response.ContentType = "application/ipp";
                await new IppEncoder(this.HttpContext.Response.Body).EncodeResponseAsync(e.Response);

                this.logger.LogDebug($"Request received, error response sent: \"{e.Response.StatusCode}\"");

                this.HttpContext.Response.Body.Close();
            }
            catch (Exception e)
            {
                this.logger.LogError("Invalid request received: Exception.");

                // Here the request may never have been decoded, so its id is unknown and a fixed
                // RequestId of 1 is used with HTTP 400.
                this.HttpContext.Response.StatusCode = 400;
                this.HttpContext.Response.ContentType = "application/ipp";
                await new IppEncoder(this.HttpContext.Response.Body).EncodeResponseAsync(
                    new IppResponse(
                        StatusCode.ClientErrorBadRequest,
                        new RequestId(1),
                        null,
                        null));

                // The exception message is logged separately from the generic line above.
                this.logger.LogError("Invalid request received, error thrown: \"" + e.Message + "\"");

                this.HttpContext.Response.Body.Close();
            }
        }

        /// <summary>
        /// Wraps the flag read so RespondAsync checks it on every request.
        /// </summary>
        private bool CheckEnableFlag()
        {
            return this.flagProvider.EnableIppController;
        }
    }
}
