/*
 * Serves two XML REST actions over the print jobs held by the print job manager: one lists jobs,
 * the other prints, keeps or deletes them on request. Both read a feature flag on every call and
 * answer 404 while it is off. The listing resolves the calling user, then maps each analysed job
 * into an API record whose absolute URLs are built from the FQDN given by the name service. The
 * processing action parses each request's process id, dispatches to PrintAndDelete, and collects
 * per-job failures into the response instead of stopping the batch.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using FenriVo.AspNetCore.Attributes;
using FenriVo.AspNetCore.Filters;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.SmartClient.Shared.WebApi.Filters;
using FenriVo.Utility.Linq;
using FenriVo.Utility.System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrintJobInfo = FenriVo.SmartClient.Shared.Logic.Http.ApiModel.PrintJobInfo;

namespace FenriVo.SmartClient.Shared.WebApi.Controllers;

/// <summary>
/// Every action declares an absolute route, and the authorization filter factory applies to all of
/// them.
/// </summary>
[Route("/")]
[AuthorizationFilterFactory]
public sealed class ServicesController : Controller {
    #region Fields
    private readonly IFlagProvider flagProvider;
    private readonly IPrintJobManager printJobManager;
    private readonly IPeerAuthorizationService peerAuthorizationService;
    private readonly INameService nameService;
    private readonly IGlobalConfiguration globalConfiguration;
    private readonly ILogger logger;
    #endregion Fields
    #region Constructors
    public ServicesController(IFlagProvider flagProvider,
                              IPrintJobManager printJobManager,
                              IPeerAuthorizationService peerAuthorizationService,
                              INameService nameService,
                              IGlobalConfiguration globalConfiguration,
                              ILoggerFactory loggerFactory) {
        printJobManager.ThrowIfNull();
        peerAuthorizationService.ThrowIfNull();
        nameService.ThrowIfNull();
        globalConfiguration.ThrowIfNull();
        loggerFactory.ThrowIfNull();

        this.flagProvider = flagProvider;
        this.printJobManager = printJobManager;
        this.peerAuthorizationService = peerAuthorizationService;
        this.nameService = nameService;
        this.globalConfiguration = globalConfiguration;
        // The logger is categorised by this controller type, so its debug and error lines can be
        // filtered together.
        logger = loggerFactory.CreateLogger<ServicesController>();
    }
    #endregion Constructors

    [HttpGet("/rest/1.0/services/jobinformation")]
    [ProducesXml]
    public async Task<IActionResult> GetAll() {
        // Returning 404 rather than an error makes the endpoint look absent while the flag is off;
        // the flag is read per request, so toggling it takes effect without a restart.
        if (!CheckEnableFlag()) return NotFound("GET /rest/1.0/services/jobinformation currently not offered");

        // The user is resolved before any job is enumerated, so an unidentified caller gets 401
        // and sees no job data; CancellationToken.None means an aborted request does not cancel
        // this lookup.
        var userId = await peerAuthorizationService.FindUserIdAsync(CancellationToken.None);
        if (userId is null) {
            return Unauthorized();
        }

        var response = new PrintJobInfoList();
        response.PrintJobInfos = printJobManager
                                   .EnumerateInfos()
                                   .Where(info => info.HasAnalysisResult)
                                   .Select(info => {
                                       var apiInfo = new PrintJobInfo {
                                           Id = info.GlobalId.Value,
                                           SpoolTime = info.Time,
                                           UserName = nameService.UserName,
                                           ConsumerId = userId.Value,
                                           JobName = info.Name,
                                           Copies = info.Copies,
                                           Pages = info.Pages,
                                           PageSizeName = info.PageSizeName,
                                           IsColored = info.IsColored,
                                           PreferredJobProcessingUri = globalConfiguration.GetRestApiUri(nameService.FQDN, "/rest/1.0/services/jobprocessing"),
                                           InformationEndpoints = { new EndPoint { Url = globalConfiguration.GetRestApiUri(nameService.FQDN, $"/rest/1.0/services/jobinformation/{info.GlobalId}").AbsoluteUri } }
                                       };
                                       // X16 pads to sixteen uppercase hex digits, so a finishing
                                       // value of 5 becomes "0x0000000000000005".
                                       apiInfo.Finishing.Options = $"0x{info.Finishing:X16}";
                                       // A spool storage URL is offered only for jobs that still
                                       // have a spool file; otherwise the list stays empty.
                                       if (info.HasSpoolFile) {
                                           apiInfo.SpoolStorageEndpoints.Add(new() { Url = globalConfiguration.GetRestApiUri(nameService.FQDN, $"/rest/1.0/services/spoolstorage/{info.GlobalId}").AbsoluteUri });
                                       }
                                       return apiInfo;
                                   })
                                   .ToList();

        return Ok(response);
    }

    [HttpPost("/rest/1.0/services/jobprocessing")]
    [TypeFilter(typeof(FixContentTypeFilter), Arguments = ["text/xml"])]
    [ConsumesXml]
    [ProducesXml]
    public IActionResult PerformJobProcessing([FromBody] PrintJobProcessingRequestList processingRequests) {
        if (!CheckEnableFlag()) return NotFound("POST /rest/1.0/services/jobprocessing currently not offered");

        var response = new PrintJobProcessingResultList();

        // Each request is handled on its own; an exception in one is recorded and the loop moves
        // on to the next.
        foreach (var request in processingRequests.Requests) {
            // The id is built before the try so the catch block can name the job in its error
            // entry.
            var globalId = new GlobalPrintJobId(request.JobId);
            try {
                var printJobInfo = printJobManager.TryGetInfo(globalId);
                if (printJobInfo != null) {
                    logger.LogDebug($"Processing request for job '{globalId}'...");

                    var process = request.Process;
                    var processType = 0;
                    // Ids may be hex with a case-insensitive "0x" prefix or plain decimal:
                    // "0x00000005" strips to "00000005" and parses base 16 to 5, as does "5" in
                    // base 10. Malformed or out-of-range text throws, and the catch turns that
                    // into an error entry.
                    if (process.Id.StartsWith("0x", System.StringComparison.InvariantCultureIgnoreCase)) {
                        processType = System.Convert.ToInt32(process.Id.Remove(0, 2), 16);
                    } else {
                        processType = System.Convert.ToInt32(process.Id, 10);
                    }

                    switch (processType) {
                        case 0x10000123: {
                                logger.LogDebug($"'Print & Delete' print job '{globalId}'...");

                                // Guid.Parse throws on a malformed printer id, which is reported
                                // as this job's error before anything is printed.
                                printJobInfo.DeviceId = new DeviceId(System.Guid.Parse(process.OutputPrinterId));
                                PrintAndDelete(printJobInfo, performPrint: true, performDelete: true, process);
                                break;
                            }
                        case 0x10000124: {
                                logger.LogDebug($"'Print & Keep' print job '{printJobInfo.GlobalId}'...");

                                printJobInfo.DeviceId = new DeviceId(System.Guid.Parse(process.OutputPrinterId));
                                PrintAndDelete(printJobInfo, performPrint: true, performDelete: false, process);
                                break;
                            }
                        case 0x00000005: {
                                logger.LogDebug($"'Delete' print job '{printJobInfo.GlobalId}'...");

                                // Delete needs no output printer, so the device id is left
                                // unchanged here.
                                PrintAndDelete(printJobInfo, performPrint: false, performDelete: true, process);
                                break;
                            }
                        // An unrecognised process type and an unknown job id both throw, which
                        // ends up as an error entry rather than a failed HTTP call.
                        default: throw new System.InvalidOperationException($"Unknown process type '{request.Process.ProcessType}'.");
                    }
                } else {
                    throw new System.InvalidOperationException("Unknown print job.");
                }
            } catch (System.Exception ex) {
                AppendErrorMessage(response, globalId, ex.Message);
            }
        }

        // A single failed request marks the whole response as "error", even though the other
        // requests were still carried out; an empty request list yields "success".
        response.Result = response.Details.IsEmpty() ? "success" : "error";
        return Ok(response);
    }

    /// <summary>
    /// When both flags are set, the print is triggered before the deletion, so the job is still
    /// present when printing starts.
    /// </summary>
    private void PrintAndDelete(IPrintJobInfo printJobInfo, bool performPrint, bool performDelete, PrintJobProcess process) {
        if (performPrint) {
            logger.LogDebug($"Trigger print of print job '{printJobInfo.GlobalId}' on '{process.OutputPrinter}' ({process.OutputPrinterName})...");
            printJobManager.Print(printJobInfo.GlobalId, process.OutputPrinter);
        }

        if (performDelete) {
            logger.LogDebug($"Trigger deletion of print job '{printJobInfo.GlobalId}'...");
            printJobManager.Delete(printJobInfo.GlobalId);
        }
    }

    /// <summary>
    /// The same message is logged and returned to the caller, and every entry added here turns the
    /// overall result into "error".
    /// </summary>
    private void AppendErrorMessage(PrintJobProcessingResultList result, GlobalPrintJobId globalId, string message) {
        var errorMessage = $"Failed to process print job '{globalId}': {message}";
        logger.LogError(errorMessage);
        result.Details.Add(new PrintJobProcessingResult { JobId = globalId.Value, Error = { Message = errorMessage } });
    }
    /// <summary>
    /// Reads the flag on each call, so both actions follow its current value.
    /// </summary>
    private bool CheckEnableFlag() {
        return flagProvider.EnableServicesController;
    }
}
