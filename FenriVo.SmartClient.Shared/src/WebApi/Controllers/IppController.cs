/*
 * Serves IPP over HTTP POST at /ipp. The request body is decoded into an IPP request and handed to
 * a processor chosen for that request. The processor's response is then encoded into the HTTP
 * response body. A flag can switch the endpoint off, in which case it answers 404. A
 * BadIppRequestException carries its own IPP response, which is sent with HTTP 200; any other
 * failure sends an IPP bad-request response with HTTP 400.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Codec;
using FenriVo.Ipp.Logic;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;


namespace FenriVo.SmartClient.Shared.WebApi.Controllers
{
	[Route("/ipp")]
	public sealed class IppController : Controller
	{
		private readonly IFlagProvider flagProvider;
		private readonly ISubmissionService submissionService;
		private readonly Microsoft.Extensions.Logging.ILogger logger;

		public IppController(IFlagProvider flagProvider, ISubmissionService submissionService, Microsoft.Extensions.Logging.ILoggerFactory loggerFactory) 
		{
			this.flagProvider = flagProvider;
			this.submissionService = submissionService;
			this.logger = loggerFactory.CreateLogger<IppController>();
		}

		[HttpPost]
		public async Task RespondAsync()
		{
			// Returns before the body is read, so a disabled endpoint sends only the status code
			// and no IPP payload.
			if (!this.CheckEnableFlag())
			{
				this.HttpContext.Response.StatusCode = 404;
				return;
			}

			try
			{
				// The decoder reads straight from the request stream and is given the system temp
				// directory as its working location.
				var decoder = new IppDecoder(this.Request.Body, new DirectoryInfo(Path.GetTempPath()));
				var ippRequest = await decoder.DecodeRequestAsync();

				var processor = RequestProcessorFactory.GetProcessor(ippRequest, this.submissionService);
				var ippResponse = await processor.ProcessRequestAsync(ippRequest);
				// Status and content type are set before the encoder writes, because headers can
				// no longer change once the body has started streaming.
				this.HttpContext.Response.StatusCode = 200;
				this.HttpContext.Response.ContentType = "application/ipp";
				var encoder = new IppEncoder(this.HttpContext.Response.Body);
				await encoder.EncodeResponseAsync(ippResponse);
				this.logger.LogDebug($"Request received: \"{ippRequest.OperationId}\", response sent: \"{ippResponse.StatusCode}\"");
				this.HttpContext.Response.Body.Close();
			}
			catch (BadIppRequestException ex)
			{
				this.logger.LogError("Invalid request received: BadIppRequestException.");
				// IPP reports errors inside its own payload, so HTTP still answers 200 with the
				// response that the exception carries.
				this.HttpContext.Response.StatusCode = 200;
				this.HttpContext.Response.ContentType = "application/ipp";
				var encoder = new IppEncoder(this.HttpContext.Response.Body);
				await encoder.EncodeResponseAsync(ex.Response);
				this.logger.LogDebug($"Request received, error response sent: \"{ex.Response.StatusCode}\"");
				this.HttpContext.Response.Body.Close();
			}
			catch (Exception e)
			{
				this.logger.LogError("Invalid request received: Exception.");
				this.HttpContext.Response.StatusCode = 400;
				this.HttpContext.Response.ContentType = "application/ipp";
				var encoder = new IppEncoder(this.HttpContext.Response.Body);
				// Decoding or processing failed, so a fixed request id is used instead of the one
				// the client sent.
				await encoder.EncodeResponseAsync(new IppResponse(FenriVo.Ipp.Codec.StatusCode.ClientErrorBadRequest, new RequestId(1), null, null));
				this.logger.LogError("Invalid request received, error thrown: \""+ e.Message + "\"");
				this.HttpContext.Response.Body.Close();
			}
		}

		private bool CheckEnableFlag()
		{
			return this.flagProvider.EnableIppController;
		}
	}
}
