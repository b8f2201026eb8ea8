/*
 * Submits a job after letting the user pick a device, and runs selection again whenever a
 * printer-specific submission returns a state to resume from. Each round passes the previous state
 * and printer id back to the selection service. A result without a printer sends the job through
 * secure print and ends the loop. A null result stops without submitting anything.
 */
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction.SubmissionHandlers;
using FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers.PrinterSpecific;
using NLog;

namespace FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers;

internal sealed class PrinterSelectionSubmissionHandler : ISubmissionHandler
{
    private readonly IPrinterSpecificSubmissionHandler printerSpecificSubmissionHandler;
    private readonly SecurePrintJobSubmissionHandler securePrintHandler;
    private readonly IDeviceSelectionService deviceSelectionService;
    private readonly CancellationToken cancellationToken;
    private readonly ILogger logger;

    public PrinterSelectionSubmissionHandler(IPrinterSpecificSubmissionHandler printerSpecificSubmissionHandler,
                                             SecurePrintJobSubmissionHandler securePrintHandler,
                                             IDeviceSelectionService deviceSelectionService,
                                             CancellationToken cancellationToken,
                                             ILogger logger)
    {
        ObjectExtensions.ThrowIfNull(printerSpecificSubmissionHandler);
        ObjectExtensions.ThrowIfNull(securePrintHandler);
        ObjectExtensions.ThrowIfNull(deviceSelectionService);
        // Fails at construction if the token is already cancelled, instead of waiting for the
        // first submit.
        cancellationToken.ThrowIfCancellationRequested();
        ObjectExtensions.ThrowIfNull(logger);

        this.printerSpecificSubmissionHandler = printerSpecificSubmissionHandler;
        this.securePrintHandler = securePrintHandler;
        this.deviceSelectionService = deviceSelectionService;
        this.cancellationToken = cancellationToken;
        this.logger = logger;
    }

    public async Task SubmitAsync(IJob job)
    {
        ObjectExtensions.ThrowIfNull(job);

        // Null on the first round, so GetValueOrDefault passes the default value of the state.
        Immutable.DeviceSelectionState? resume = null;
        ISelectedPrinter? printer = null;

        do
        {
            printer = await deviceSelectionService.TrySelectDeviceIfNecessaryAsync(job, resume.GetValueOrDefault(), printer?.Printer?.Id, cancellationToken);

            if (printer == null)
            {
                logger.Debug("Device selection has been aborted by the user.");
                return;
            }

            if (printer.Printer == null)
            {
                await securePrintHandler.SubmitAsync(job);
                resume = null;
            }
            else
            {
                // A non-null state returned here asks for another selection round, which is seeded
                // with this state and the chosen printer's id.
                resume = await printerSpecificSubmissionHandler.SubmitAsync(job, printer.Printer);
            }
        } while (resume != null);
    }
}
