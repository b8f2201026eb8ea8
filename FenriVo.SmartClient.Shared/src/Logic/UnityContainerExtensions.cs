/*
 * Registers the logic-layer service implementations in a Unity container, choosing the set by run
 * mode. RegisterLogic is the entry point and dispatches to one private method per mode. The IPP
 * smart client mode first applies every plain smart client registration, then adds job submission,
 * identity provider and selection services on top. The IPP server mode registers its own small
 * set, in which ISubmissionService maps to WebSubmissionSubmissionService. Almost every mapping
 * uses TypeLifetime.PerContainer, so a container hands out one shared instance per registered
 * type, and each method returns the container so calls can be chained.
 */
using System.ComponentModel;
using FenriVo.SmartClient.Shared.Logic.AutoUpdate;
using FenriVo.SmartClient.Shared.Logic.AutoUpdate.Internal;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Devices.Internal;
using FenriVo.SmartClient.Shared.Logic.Diagnostics;
using FenriVo.SmartClient.Shared.Logic.Diagnostics.Internal;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode.Internal;
using FenriVo.SmartClient.Shared.Logic.IdentityProviders;
using FenriVo.SmartClient.Shared.Logic.IdentityProviders.Internal;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.Peer.Internal;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection.Internal;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.IppJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.MailboxJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.ZeroTrustJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.LocationSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.LocationSelection.Internal;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog.Internal;
using FenriVo.SmartClient.Shared.Logic.WebSubmission;
using FenriVo.SmartClient.Shared.Logic.WebSubmission.Internal;
using FenriVo.Ipp.Logic;
using Unity;

namespace FenriVo.SmartClient.Shared.Logic;

public static class UnityContainerExtensions
{
    /// <summary>
    /// Maps each of the three RunMode values to its registration set. Any other value, including an
    /// undefined integer cast to RunMode, throws InvalidEnumArgumentException carrying the numeric
    /// value, and nothing is registered.
    /// </summary>
    public static IUnityContainer RegisterLogic(this IUnityContainer container, RunMode runMode)
    {
        switch (runMode)
        {
            case RunMode.SmartClientForUniflowOnline:
                return RegisterLogicForSmartClient(container);
            case RunMode.SmartClientWithIppForUniflowOnline:
                return RegisterLogicForSmartClientWithIpp(container);
            case RunMode.IppServerForUniflowServer:
                return RegisterLogicForIppServer(container);
            default:
                throw new InvalidEnumArgumentException(nameof(runMode), (int)runMode, typeof(RunMode));
        }
    }

    /// <summary>
    /// Registers only the name service and is separate from RegisterLogic; no run-mode set is
    /// applied by this call.
    /// </summary>
    public static IUnityContainer RegisterLogicForSmartClientInstallation(this IUnityContainer container)
    {
        return container.RegisterType<INameService, NameService>(TypeLifetime.PerContainer);
    }

    /// <summary>
    /// Base set for the plain smart client mode, also applied as the first step of the IPP smart
    /// client mode.
    /// </summary>
    private static IUnityContainer RegisterLogicForSmartClient(this IUnityContainer container)
    {
        return container.RegisterType<IPeerRegistrationService, PeerRegistrationService>(TypeLifetime.PerContainer)
            .RegisterType<IPeerAuthorizationService, PeerAuthorizationService>(TypeLifetime.PerContainer)
            .RegisterType<ILocalIPAddressesMonitor, LocalIPAddressesMonitor>(TypeLifetime.PerContainer)
            .RegisterType<INameService, NameService>(TypeLifetime.PerContainer)
            .RegisterType<IDeviceManagementService, DeviceManagementService>(TypeLifetime.PerContainer)
            .RegisterType<IEmergencyModeService, EmergencyModeService>(TypeLifetime.PerContainer)
            .RegisterType<IAutoUpdateService, AutoUpdateService>(TypeLifetime.PerContainer)
            .RegisterType<IResourceCatalogService, ResourceCatalogService>(TypeLifetime.PerContainer)
            .RegisterType<IPrintJobManager, PrintJobManager>(TypeLifetime.PerContainer)
            .RegisterType<IDiagnosticsService, DiagnosticsService>(TypeLifetime.PerContainer)
            .RegisterType<IAccountingUploadManager, AccountingUploadManager>(TypeLifetime.PerContainer)
            .RegisterType<IPrinterMonitoringManager, PrinterMonitoringManager>(TypeLifetime.PerContainer)
            .RegisterType<IPrintSystem, PrintSystem>(TypeLifetime.PerContainer);
    }

    private static IUnityContainer RegisterLogicForSmartClientWithIpp(this IUnityContainer container)
    {
        // Starts from the full plain smart client set. IDiagnosticsService is registered again
        // with the same implementation and lifetime, so that mapping ends up as before.
        return container.RegisterLogicForSmartClient()
            .RegisterType<ICpcaService, CpcaService>(TypeLifetime.PerContainer)
            .RegisterType<IDiagnosticsService, DiagnosticsService>(TypeLifetime.PerContainer)
            .RegisterFactory<IPrintJobSubmissionService>(c => c.Resolve<PrintJobSubmissionService>())
            .RegisterFactory<ISubmissionService>(c => c.Resolve<PrintJobSubmissionService>())
            .RegisterType<PrintJobSubmissionService>(TypeLifetime.PerContainer)
            .RegisterType<IMailboxJobSubmissionService, MailboxJobSubmissionService>(TypeLifetime.PerContainer)
            .RegisterType<IZeroTrustJobSubmissionService, ZeroTrustJobSubmissionService>(TypeLifetime.PerContainer)
            .RegisterType<IIppJobSubmissionService, IppJobSubmissionService>(TypeLifetime.PerContainer)
            .RegisterType<ISecurePrintJobSubmissionService, SecurePrintJobSubmissionService>(TypeLifetime.PerContainer)
            .RegisterType<IIdentityProviderService, IdentityProviderService>(TypeLifetime.PerContainer)
            .RegisterType<IDeviceSelectionWindowService, DeviceSelectionWindowService>()
            .RegisterType<IDeviceSelectionWindowCallbackService, DeviceSelectionWindowService>()
            .RegisterType<DeviceSelectionWindowService>(TypeLifetime.PerContainer)
            .RegisterType<ILocationSelectionService, LocationSelectionService>(TypeLifetime.PerContainer);
    }

    /// <summary>
    /// Registers only submission, diagnostics, token and auto-update services; none of the smart
    /// client registrations are applied in this mode.
    /// </summary>
    private static IUnityContainer RegisterLogicForIppServer(this IUnityContainer container)
    {
        return container.RegisterType<ISubmissionService, WebSubmissionSubmissionService>(TypeLifetime.PerContainer)
            .RegisterType<IDiagnosticsService, DiagnosticsService>(TypeLifetime.PerContainer)
            .RegisterType<IWebSubmissionTokenService, WebSubmissionTokenService>(TypeLifetime.PerContainer)
            .RegisterType<IAutoUpdateService, AutoUpdateService>(TypeLifetime.PerContainer);
    }
}
