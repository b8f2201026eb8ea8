/*
 * Keeps two printer lists in step with the server: one of IPP printers and one of PDF mailbox
 * printers, each held by its own configuration object. StartDevicesRetrievalAsync drives a
 * PeriodicalTaskRunner whose callback fetches the queue settings, then the printer list chosen by
 * those settings, then the budget flag, and writes the results into both configurations. Each
 * completed peer registration interrupts the runner so it can fetch again. The two getters only
 * read what the configurations currently hold and never contact the server.
 */
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.System;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.Utility.System;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.Devices.Internal;

internal sealed class DeviceManagementService : IDeviceManagementService
{
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
    private readonly IPeerRegistrationService peerRegistrationService;
    private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
    private readonly IEmergencyModeConfiguration emergencyModeConfiguration;
    /// <summary>
    /// Checked at the start of every run rather than once, so changing the IPP flag affects the
    /// next run without restarting retrieval.
    /// </summary>
    private readonly IFlagProvider flagProvider;
    private readonly ILogger logger;

    public DeviceManagementService(
        IUniflowOnlineAuthenticatedServer uniflowOnlineServer,
        IPeerRegistrationService peerRegistrationService,
        IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration,
        IEmergencyModeConfiguration emergencyModeConfiguration,
        IFlagProvider flagProvider,
        ILogger logger)
    {
        // All six dependencies are null-checked here, so no method below checks them again.
        this.uniflowOnlineServer = uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
        this.peerRegistrationService = peerRegistrationService.ThrowIfNull(nameof(peerRegistrationService));
        this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration.ThrowIfNull(nameof(universalOutputQueueIppConfiguration));
        this.emergencyModeConfiguration = emergencyModeConfiguration.ThrowIfNull(nameof(emergencyModeConfiguration));
        this.flagProvider = flagProvider.ThrowIfNull(nameof(flagProvider));
        this.logger = logger.ThrowIfNull(nameof(logger));
    }

    public async Task StartDevicesRetrievalAsync(CancellationToken cancellationToken)
    {
        logger.Debug("Starting device retrieval...");
        // With an infinite interval no timed repeat is set up, so the Interrupt call from the
        // registration handler is what wakes the runner for another fetch.
        PeriodicalTaskRunner universalOutputQueueRunner = new(Timeout.InfiniteTimeSpan, AcquireUniversalOutputQueueInformationAndPrintersAsync, logger);
        // A named local function so the very same delegate can be removed from the event once the
        // runner returns.
        void OnPeerRegistrationCompleted(IPeerRegistrationService _, EventArgs __) => universalOutputQueueRunner.Interrupt();
        peerRegistrationService.RegistrationCompleted += OnPeerRegistrationCompleted;
        // Awaited for the runner's whole life; the handler stays attached until this returns.
        await universalOutputQueueRunner.StartAsync(cancellationToken);
        peerRegistrationService.RegistrationCompleted -= OnPeerRegistrationCompleted;
        logger.Debug("Device retrieval stopped successfully.");
    }

    /// <summary>
    /// Returns the list from the most recent successful update; a failed run leaves the previous
    /// list in place.
    /// </summary>
    public IImmutableList<IPdfMailboxPrinter> GetPdfMailboxDevices()
    {
        return emergencyModeConfiguration.Printers;
    }

    public IImmutableList<IIppPrinter> GetIppDevices()
    {
        return universalOutputQueueIppConfiguration.Printers;
    }

    /// <summary>
    /// Callback run by the runner. It returns Continue on every path, whether the flag is off or
    /// the fetch succeeds, is canceled or fails, so one failed fetch never stops retrieval; it just
    /// waits for the next trigger.
    /// </summary>
    private async Task<PeriodicalTaskRunner.Continuation> AcquireUniversalOutputQueueInformationAndPrintersAsync(CancellationToken cancellationToken)
    {
        // With the flag off nothing is requested and both configurations keep their current
        // contents.
        if (!flagProvider.EnableUniversalOutputQueueViaIpp)
        {
            // UoQ via IPP is disabled; no retrieval of devices!
            return PeriodicalTaskRunner.Continuation.Continue;
        }
        try
        {
            // The settings must come first because their zero-trust flag decides which printer
            // request is sent. Any exception in these three awaits skips both Update calls, so a
            // failed run leaves neither configuration changed.
            UniversalOutputQueueConfigurationInternal universalOutputQueueConfiguration = await AcquireUniversalOutputQueueInformationAsync(cancellationToken);
            UniversalOutputQueuePrintersResponse printersResponse = await AcquireUniversalOutQueuePrinterAsync(universalOutputQueueConfiguration, cancellationToken);
            bool isBudgetActive = await uniflowOnlineServer.SendIsBudgetEnabledRequestAsync(cancellationToken);
            // Both lists come from the same response: each server printer yields one
            // PdfMailboxPrinter here and one IppPrinter below, so three printers give three
            // entries in each list.
            emergencyModeConfiguration.Update(
                isBudgetActive,
                printersResponse.Values.Select(MapToPdfMailboxPrinter).ToImmutableList()
            );
            universalOutputQueueIppConfiguration.Update(
                printersResponse.Values.Select(MapToIppPrinter).ToImmutableList(),
                universalOutputQueueConfiguration.IsUniversalOutputQueueEnabled,
                universalOutputQueueConfiguration.IsSecurePrintOptionEnabled,
                universalOutputQueueConfiguration.IsSelectionWindowAlwaysShown,
                universalOutputQueueConfiguration.IsZeroTrustConfigurationEnabled,
                universalOutputQueueConfiguration.MaximumRequestPayloadLength
            );
            logger.Info("Successfully acquired universal output queue configuration and printers.");
        }
        catch (OperationCanceledException)
        {
            // Ignore termination
        }
        catch (Exception ex)
        {
            // Reached for failures from the requests or updates; the inner methods log their own
            // errors before rethrowing, so one failure produces a Fatal entry at both levels.
            logger.Fatal($"Acquisition of universal output queue configuration and printers terminated abnormally: {ex.Message}");
            logger.Debug($"Details: {ex}");
        }
        return PeriodicalTaskRunner.Continuation.Continue;
    }

    /// <summary>
    /// One-to-one field copy into the IPP model; CpcaMailbox is left out here.
    /// </summary>
    private static IIppPrinter MapToIppPrinter(UniversalOutputQueuePrinter uoqPrinter) => new IppPrinter
    {
        Id = uoqPrinter.Id,
        Name = uoqPrinter.Name,
        SerialNumber = uoqPrinter.SerialNumber,
        Vendor = uoqPrinter.Vendor,
        Model = uoqPrinter.Model,
        IpAddress = uoqPrinter.IpAddress,
        Location = uoqPrinter.Location,
        IppPrinterUri = uoqPrinter.IppPrinterUri
    };

    /// <summary>
    /// Same copy as MapToIppPrinter, plus the CpcaMailbox field that PdfMailboxPrinter requires.
    /// </summary>
    private static IPdfMailboxPrinter MapToPdfMailboxPrinter(UniversalOutputQueuePrinter uoqPrinter) => new PdfMailboxPrinter
    {
        Id = uoqPrinter.Id,
        Name = uoqPrinter.Name,
        SerialNumber = uoqPrinter.SerialNumber,
        Vendor = uoqPrinter.Vendor,
        Model = uoqPrinter.Model,
        IpAddress = uoqPrinter.IpAddress,
        Location = uoqPrinter.Location,
        IppPrinterUri = uoqPrinter.IppPrinterUri,
        CpcaMailbox = uoqPrinter.CpcaMailbox
    };

    /// <summary>
    /// Fetches the queue settings. A RemoteServerException whose response status is 403 Forbidden
    /// does not fail the run: it is logged at Info and CreateDefault is returned instead.
    /// Cancellation and every other error are logged and rethrown. Because the filter uses ?., an
    /// exception with no response falls through to the general catch.
    /// </summary>
    private async Task<UniversalOutputQueueConfigurationInternal> AcquireUniversalOutputQueueInformationAsync(CancellationToken cancellationToken)
    {
        try
        {
            logger.Debug("Starting acquisition of universal output queue configuration...");
            UniversalOutputQueueConfigurationResponse response = await uniflowOnlineServer
                .SendUniversalOutputQueueConfigurationRequestAsync(cancellationToken);
            return new(
                isUniversalOutputQueueEnabled: response.IsUniversalOutputQueueEnabled,
                isSecurePrintOptionEnabled: response.IsSecurePrintOptionEnabled,
                isSelectionWindowAlwaysShown: response.IsSelectionWindowAlwaysShown,
                isZeroTrustConfigurationEnabled: response.IsZeroTrustConfigurationEnabled,
                maximumRequestPayloadLength: response.MaximumRequestPayloadLength
            );
        }
        catch (OperationCanceledException)
        {
            logger.Debug("Canceled acquisition of universal output queue configuration.");
            throw;
        }
        catch (RemoteServerException ex) when (ex.Response?.StatusCode is HttpStatusCode.Forbidden)
        {
            logger.Info(
                "Acquisition of universal output queue configuration returned 403 Forbidden. Universal Output Queue (UOQ) may be disabled. Using default UOQ configuration."
            );
            logger.Debug($"Details: {ex}");
            return UniversalOutputQueueConfigurationInternal.CreateDefault();
        }
        catch (Exception ex)
        {
            logger.Fatal($"Acquisition of universal output queue configuration terminated abnormally: {ex.Message}");
            logger.Debug($"Details: {ex}");
            throw;
        }
    }

    /// <summary>
    /// Chooses the endpoint by the zero-trust flag: true sends the zero-trust printers request,
    /// false the direct-release IPP one. After a 403 the defaults have zero trust off, so the
    /// direct-release list is fetched.
    /// </summary>
    private async Task<UniversalOutputQueuePrintersResponse> AcquireUniversalOutQueuePrinterAsync(
        UniversalOutputQueueConfigurationInternal universalOutputQueueConfiguration,
        CancellationToken cancellationToken
    )
    {
        try
        {
            if (universalOutputQueueConfiguration.IsZeroTrustConfigurationEnabled)
            {
                logger.Debug("Starting acquisition of universal output queue printers for zero trust...");
                return await uniflowOnlineServer.SendUniversalOutputQueueZeroTrustPrintersRequestAsync(cancellationToken);
            }
            else
            {
                logger.Debug("Starting acquisition of universal output queue printers for direct release...");
                return await uniflowOnlineServer.SendUniversalOutputQueueIppPrintersRequestAsync(cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            logger.Debug("Canceled acquisition of universal output queue printers.");
            throw;
        }
        catch (Exception ex)
        {
            logger.Fatal($"Acquisition of universal output queue printers terminated abnormally: {ex.Message}");
            logger.Debug($"Details: {ex}");
            throw;
        }
    }

    /// <summary>
    /// Immutable snapshot of queue settings passed between the steps of a single run.
    /// </summary>
    private class UniversalOutputQueueConfigurationInternal
    {
        public UniversalOutputQueueConfigurationInternal(
            bool isUniversalOutputQueueEnabled,
            bool isSecurePrintOptionEnabled,
            bool isSelectionWindowAlwaysShown,
            bool isZeroTrustConfigurationEnabled,
            ulong maximumRequestPayloadLength
        )
        {
            IsUniversalOutputQueueEnabled = isUniversalOutputQueueEnabled;
            IsSecurePrintOptionEnabled = isSecurePrintOptionEnabled;
            IsSelectionWindowAlwaysShown = isSelectionWindowAlwaysShown;
            IsZeroTrustConfigurationEnabled = isZeroTrustConfigurationEnabled;
            MaximumRequestPayloadLength = maximumRequestPayloadLength;
        }

        public bool IsUniversalOutputQueueEnabled { get; }
        public bool IsSecurePrintOptionEnabled { get; }
        public bool IsSelectionWindowAlwaysShown { get; }
        public bool IsZeroTrustConfigurationEnabled { get; }
        public ulong MaximumRequestPayloadLength { get; }

        /// <summary>
        /// Values used after a 403: queue off, secure print on, selection window not forced, zero
        /// trust off, and a maximum request payload length of 100000000.
        /// </summary>
        public static UniversalOutputQueueConfigurationInternal CreateDefault() => new(
            isUniversalOutputQueueEnabled: false,
            isSecurePrintOptionEnabled: true,
            isSelectionWindowAlwaysShown: false,
            isZeroTrustConfigurationEnabled: false,
            maximumRequestPayloadLength: 100000000
        );
    }
}
