/*
 * Serves a REST interface over the print jobs held by the print job manager, behind an
 * authorization filter and switched on or off by a flag from IFlagProvider. GET lists analysed
 * jobs as XML, each with its own information URL and, when a spool file exists, a spool storage
 * URL. Both URLs are built from the configured REST base and this host's FQDN. POST takes a list
 * of processing requests and runs print-and-delete, print-and-keep or delete for each one. It
 * returns a per-job result list in which a failure adds an error entry instead of aborting the
 * batch. While the flag is off, both actions answer 404.
 */
namespace FenriVo.SmartClient.WebApi.Implementation.Controllers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Filters;
    using FenriVo.AspNetCore.Attributes;
    using FenriVo.AspNetCore.Filters;
    using FenriVo.SmartClient.Data.Configuration;
    using FenriVo.SmartClient.Data.Configuration.Abstraction;
    using FenriVo.SmartClient.Data.Remote.Model;
    using FenriVo.SmartClient.Logic;
    using FenriVo.SmartClient.Logic.Abstraction;
    using FenriVo.Utility.Contracts;
    using FenriVo.Utility.Linq;
    using Microsoft.AspNetCore.Mvc;
    using JetBrains.Annotations;
    using Microsoft.Extensions.Logging;

    [Route("/")]
    [AuthorizationFilterFactory]
    public sealed class ServicesController : Controller
    {
        private readonly IFlagProvider flagProvider;
        private readonly IPrintJobManager printJobManager;
        private readonly IPeerAuthorizationService peerAuthorizationService;
        private readonly INameService nameService;
        private readonly IGlobalConfiguration globalConfiguration;
        private readonly ILogger logger;

        public ServicesController(IFlagProvider flagProvider, IPrintJobManager printJobManager, IPeerAuthorizationService peerAuthorizationService, INameService nameService, IGlobalConfiguration globalConfiguration, ILoggerFactory loggerFactory)
        {
            Contract.Requires<ArgumentNullException>(printJobManager != null);
            Contract.Requires<ArgumentNullException>(peerAuthorizationService != null);
            Contract.Requires<ArgumentNullException>(nameService != null);
            Contract.Requires<ArgumentNullException>(globalConfiguration != null);
            Contract.Requires<ArgumentNullException>(loggerFactory != null);

            this.flagProvider = flagProvider;
            this.printJobManager = printJobManager;
            this.peerAuthorizationService = peerAuthorizationService;
            this.nameService = nameService;
            this.globalConfiguration = globalConfiguration;
            logger = loggerFactory.CreateLogger<ServicesController>();
        }

        [HttpGet("/rest/1.0/services/jobinformation")]
        [ProducesXml]
        public async Task<IActionResult> GetAll()
        {
            // The flag is checked first, so a disabled service answers 404 before any user lookup
            // is attempted.
            if (!CheckEnableFlag())
                return NotFound("GET /rest/1.0/services/jobinformation currently not offered");
            // The lookup runs with CancellationToken.None, so an aborted HTTP request does not
            // cancel it; when no user id is found, the request gets 401.
            var userId = await peerAuthorizationService.FindUserIdAsync(System.Threading.CancellationToken.None);
            if (!userId.HasValue)
            {
                return Unauthorized();
            }

            // Only jobs with an analysis result are listed. UserName and ConsumerId are the same
            // for every entry, taken from the name service and the lookup above. ToList builds the
            // whole list here, before the response is returned.
            return Ok(new PrintJobInfoList
            {
                PrintJobInfos = printJobManager.EnumerateInfos()
                                               .Where(info => info.HasAnalysisResult)
                                               .Select(info =>
                                                           {
                                                               // Finishing is written as 0x plus 16 uppercase hex
                                                               // digits; for example, a value of 255 becomes
                                                               // 0x00000000000000FF. The nested initializer assigns
                                                               // Options on the Finishing object that PrintJobInfo
                                                               // already holds instead of creating a new one.
                                                               var printJobInfo = new PrintJobInfo
                                                                                  {
                                                                                      Id = info.GlobalId.Value,
                                                                                      SpoolTime = info.Time,
                                                                                      UserName = nameService.UserName,
                                                                                      ConsumerId = userId.Value,
                                                                                      JobName = info.Name, 
                                                                                      Copies = info.Copies,
                                                                                      Pages = info.Pages,
                                                                                      PageSizeName = info.PageSizeName,
                                                                                      IsColored = info.IsColored,
                                                                                      Finishing =
                                                                                      {
                                                                                          Options = $"0x{info.Finishing:X16}"
                                                                                      },
                                                                                      PreferredJobProcessingUri = globalConfiguration.GetRestApiUri(nameService.FQDN, "/rest/1.0/services/jobprocessing"),
                                                                                  };

                                                               // Every listed job gets exactly one information
                                                               // endpoint, at
                                                               // /rest/1.0/services/jobinformation/{GlobalId},
                                                               // resolved through GetRestApiUri for this host's
                                                               // FQDN.
                                                               printJobInfo.InformationEndpoints.Add(new EndPoint
                                                                                                     {
                                                                                                         Url = globalConfiguration.GetRestApiUri(nameService.FQDN, $"{"/rest/1.0/services/jobinformation"}/{info.GlobalId}").AbsoluteUri
                                                                                                     });

                                                               // A spool storage endpoint is offered only while the
                                                               // job has a spool file; otherwise that list is left
                                                               // as the object created it.
                                                               if (info.HasSpoolFile)
                                                                   printJobInfo.SpoolStorageEndpoints.Add(new EndPoint
                                                                                                          {
                                                                                                              Url = globalConfiguration.GetRestApiUri(nameService.FQDN, $"{"/rest/1.0/services/spoolstorage"}/{info.GlobalId}").AbsoluteUri
                                                                                                          });

                                                               return printJobInfo;
                                                           }).ToList()
            });
        }

        /// <summary>
        /// Accepts an XML PrintJobProcessingRequestList and answers with 200 OK carrying Result and
        /// Details, so per-job failures are reported in the body rather than through the status
        /// code.
        /// </summary>
        [HttpPost("/rest/1.0/services/jobprocessing")]
        [TypeFilter(typeof(FixContentTypeFilter), Arguments = new object[] { "text/xml" })]
        [ConsumesXml]
        [ProducesXml]
        public IActionResult PerformJobProcessing([FromBody][CanBeNull] PrintJobProcessingRequestList processingRequests)
        {
            if (!CheckEnableFlag())
                return NotFound("POST /rest/1.0/services/jobprocessing currently not offered");
            // Collects one error entry per failed request; a request that succeeds adds nothing.
            var result = new PrintJobProcessingResultList();
            // Requests are handled in order, each inside its own try block, so a failing job is
            // logged and recorded while the rest of the batch still runs.
            foreach (var request in processingRequests.Requests)
            {
                // The id is built outside the try so that the catch can name the job in its error
                // entry; an exception from this constructor itself is not caught here.
                var globalId = new GlobalPrintJobId(request.JobId);
                try
                {
                    // An unknown job id is turned into an exception so that it takes the same
                    // error path as every other failure.
                    var printJobInfo = printJobManager.TryGetInfo(globalId);
                    if (printJobInfo == null)
                        throw new InvalidOperationException("Unknown print job.");
                    logger.LogDebug($"Processing request for job '{globalId}'...");
                    var process = request.Process;

                    // The process id may be hexadecimal with a 0x or 0X prefix, or decimal. For
                    // example, "0x10000023" and "268435491" both yield 268435491, which selects
                    // PrintAndDelete. Text that cannot be parsed throws FormatException and is
                    // recorded as that job's error.
                    var processId = 0;
                    if (process.Id.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                        processId = Convert.ToInt32(process.Id.Remove(0, 2), 16);
                    else
                        processId = Convert.ToInt32(process.Id, 10);
                    // Only three ids are accepted. The two print variants first set the job's
                    // DeviceId from OutputPrinterId, where Guid.Parse throws on malformed text.
                    // Delete never sets a device. Any other id throws, and the message quotes the
                    // request's ProcessType rather than the parsed number.
                    switch (processId)
                    {
                        case 0x10000023: // PrintAndDelete
                            logger.LogDebug($"'Print & Delete' print job '{globalId}'...");
                            printJobInfo.DeviceId =  new DeviceId(Guid.Parse(process.OutputPrinterId));
                            PrintAndDelete(printJobInfo, true, true, process);
                            break;
                        case 0x10000024: // PrintAndKeep
                            logger.LogDebug($"'Print & Keep' print job '{printJobInfo.GlobalId}'...");
                            printJobInfo.DeviceId = new DeviceId(Guid.Parse(process.OutputPrinterId));
                            PrintAndDelete(printJobInfo, true, false, process);
                            break;
                        case 0x00000005: // Delete
                            logger.LogDebug($"'Delete' print job '{printJobInfo.GlobalId}'...");
                            PrintAndDelete(printJobInfo, false, true, process);
                            break;
                        default:
                            throw new InvalidOperationException($"Unknown process type '{request.Process.ProcessType}'.");
                    }
                }
                catch (Exception exception)
                {
                    AppendErrorMessage(result, globalId, exception.Message);
                }
            }
            // The overall result is "success" only when no request added an error entry, which
            // includes an empty request list.
            result.Result = result.Details.IsEmpty()
                                ? "success"
                                : "error";
            return Ok(result);
        }

        /// <summary>
        /// Printing is triggered before deletion, so for PrintAndDelete the job is handed to the
        /// output printer first. The two flags choose which of the steps run.
        /// </summary>
        private void PrintAndDelete(IPrintJobInfo printJobInfo, bool performPrint, bool performDelete, PrintJobProcess process)
        {
            if (performPrint)
            {
                logger.LogDebug($"Trigger print of print job '{printJobInfo.GlobalId}' on '{process.OutputPrinter}' ({process.OutputPrinterName})...");
                printJobManager.Print(printJobInfo.GlobalId, process.OutputPrinter);
            }
            if (performDelete)
            {
                logger.LogDebug($"Trigger deletion of print job '{printJobInfo.GlobalId}'...");
                printJobManager.Delete(printJobInfo.GlobalId);
            }
        }

        /// <summary>
        /// The same text is logged and returned to the client, prefixed with the job id, e.g.
        /// "Failed to process print job '&lt;id&gt;': Unknown print job.".
        /// </summary>
        private void AppendErrorMessage(PrintJobProcessingResultList result, GlobalPrintJobId globalId, string message)
        {
            var formatError = $"Failed to process print job '{globalId}': {message}";
            logger.LogError(formatError);
            result.Details.Add(new PrintJobProcessingResult
                               {
                                   JobId = globalId.Value,
                                   Error = { Message = formatError },
                               });
        }

        /// <summary>
        /// Read from the flag provider on each call rather than kept in the controller.
        /// </summary>
        private bool CheckEnableFlag()
        {
            return flagProvider.EnableServicesController;
        }
    }
}
