/*
 * Builds the submission handler for a single submission and chooses it by the universal output
 * queue settings. When the queue is disabled, a secure print handler is returned on its own.
 * Otherwise a printer selection handler wraps a printer-specific handler, with a secure print
 * handler as its fallback. The printer-specific handler is a zero trust handler when zero trust
 * configuration is enabled and a universal output queue handler when it is not. Every handler
 * built from one call receives the token passed to Get, while the injected services are shared by
 * all handlers the factory creates.
 */
using System.Threading;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction.SubmissionHandlers;
using FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers.PrinterSpecific;
using FenriVo.SmartClient.ViewModel.Abstraction;
using NLog;

namespace FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers;

internal sealed class SubmissionHandlerFactory : ISubmissionHandlerFactory
{
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
    private readonly IBlobStorageServer blobStorageServer;
    private readonly IDeviceServer deviceServer;
    private readonly IPeerAuthorizationService peerAuthorizationService;
    private readonly ICpcaService cpcaService;
    private readonly IDeviceSelectionService deviceSelectionService;
    private readonly IDialogs dialogs;
    private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
    private readonly ILogger logger;

    public SubmissionHandlerFactory(IUniflowOnlineAuthenticatedServer uniflowOnlineServer,
                                    IBlobStorageServer blobStorageServer,
                                    IDeviceServer deviceServer,
                                    IPeerAuthorizationService peerAuthorizationService,
                                    ICpcaService cpcaService,
                                    IDeviceSelectionService deviceSelectionService,
                                    IDialogs dialogs,
                                    IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration,
                                    ILogger logger)
    {
        ObjectExtensions.ThrowIfNull(uniflowOnlineServer);
        ObjectExtensions.ThrowIfNull(blobStorageServer);
        ObjectExtensions.ThrowIfNull(deviceServer);
        ObjectExtensions.ThrowIfNull(peerAuthorizationService);
        ObjectExtensions.ThrowIfNull(cpcaService);
        ObjectExtensions.ThrowIfNull(deviceSelectionService);
        ObjectExtensions.ThrowIfNull(dialogs);
        ObjectExtensions.ThrowIfNull(universalOutputQueueIppConfiguration);
        ObjectExtensions.ThrowIfNull(logger);

        this.uniflowOnlineServer = uniflowOnlineServer;
        this.blobStorageServer = blobStorageServer;
        this.deviceServer = deviceServer;
        this.peerAuthorizationService = peerAuthorizationService;
        this.cpcaService = cpcaService;
        this.deviceSelectionService = deviceSelectionService;
        this.dialogs = dialogs;
        this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration;
        this.logger = logger;
    }

    /// <summary>
    /// The settings are read on each call rather than cached here, so every handler reflects the
    /// configuration at the time it is built.
    /// </summary>
    public ISubmissionHandler Get(CancellationToken cancellationToken)
    {
        // Zero trust is only considered when the queue is enabled, because no printer-specific
        // handler is built otherwise.
        if (!universalOutputQueueIppConfiguration.IsUniversalOutputQueueEnabled)
        {
            return GetSecurePrintHandler(cancellationToken);
        }

        return GetPrinterSelectionSubmissionHandler(cancellationToken);
    }

    private ISubmissionHandler GetPrinterSelectionSubmissionHandler(CancellationToken cancellationToken)
    {
        // Creates a new secure print handler for the fallback path, separate from any handler
        // created by other calls.
        return new PrinterSelectionSubmissionHandler(GetPrinterSpecificSubmissionHandler(universalOutputQueueIppConfiguration, cancellationToken),
                                                     GetSecurePrintHandler(cancellationToken),
                                                     deviceSelectionService,
                                                     cancellationToken,
                                                     logger);
    }

    private SecurePrintJobSubmissionHandler GetSecurePrintHandler(CancellationToken cancellationToken)
    {
        return new SecurePrintJobSubmissionHandler(uniflowOnlineServer,
                                                   peerAuthorizationService,
                                                   dialogs,
                                                   cancellationToken,
                                                   universalOutputQueueIppConfiguration,
                                                   logger);
    }

    private IPrinterSpecificSubmissionHandler GetPrinterSpecificSubmissionHandler(IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration,
                                                                                  CancellationToken cancellationToken)
    {
        // The check reads the field rather than the parameter of the same name; this class passes
        // that same field as the argument, so both refer to one object.
        if (!this.universalOutputQueueIppConfiguration.IsZeroTrustConfigurationEnabled)
        {
            // The universal output queue path uses only the device server, the token and the
            // logger.
            return new UniversalOutputQueueSubmissionHandler(deviceServer, cancellationToken, logger);
        }

        // Zero trust submission uses the online server, peer authorization, CPCA and blob storage
        // services in place of the device server.
        return new ZeroTrustSubmissionHandler(uniflowOnlineServer,
                                              peerAuthorizationService,
                                              cpcaService,
                                              blobStorageServer,
                                              cancellationToken,
                                              logger);
    }
}
