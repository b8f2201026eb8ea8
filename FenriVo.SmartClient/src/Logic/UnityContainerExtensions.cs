/*
 * Registers the logic-layer services in a Unity container. RegisterLogic picks one of three sets
 * by run mode. The IPP smart client set builds on the plain smart client set and adds CPCA,
 * submission, device and location selection services. The IPP server set instead uses shell
 * variants of the print job manager, peer authorization and name services, plus web submission.
 * Every registration uses TypeLifetime.PerContainer, so the container hands out one shared
 * instance for each registration.
 */
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction.SubmissionHandlers;
using FenriVo.SmartClient.Logic.Implementation;
using FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers;
using System.ComponentModel;
using Unity;

namespace FenriVo.SmartClient.Logic
{
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterLogic(this IUnityContainer container, RunMode runMode)
        {
            // Any run mode other than these three throws InvalidEnumArgumentException.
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
        /// Ten core smart client services, each mapping an interface to its implementation.
        /// </summary>
        public static IUnityContainer RegisterLogicForSmartClient(this IUnityContainer container)
        {
            return container
                .RegisterType<IPrintJobManager, PrintJobManager>(TypeLifetime.PerContainer)
                .RegisterType<IDiagnosticsService, DiagnosticsService>(TypeLifetime.PerContainer)
                .RegisterType<IAccountingUploadManager, AccountingUploadManager>(TypeLifetime.PerContainer)
                .RegisterType<IPrinterMonitoringManager, PrinterMonitoringManager>(TypeLifetime.PerContainer)
                .RegisterType<IPrintSystem, PrintSystem>(TypeLifetime.PerContainer)
                .RegisterType<IPeerManager, PeerManager>(TypeLifetime.PerContainer)
                .RegisterType<IPeerRegistrationService, PeerRegistrationService>(TypeLifetime.PerContainer)
                .RegisterType<IPeerAuthorizationService, PeerAuthorizationService>(TypeLifetime.PerContainer)
                .RegisterType<ILocalIPAddressesMonitor, LocalIPAddressesMonitor>(TypeLifetime.PerContainer)
                .RegisterType<INameService, NameService>(TypeLifetime.PerContainer);
        }

        public static IUnityContainer RegisterLogicForSmartClientWithIpp(this IUnityContainer container)
        {
            // The plain smart client registrations come first; IDiagnosticsService is then
            // registered again with the same mapping, and Unity uses the later registration.
            return RegisterLogicForSmartClient(container)
                .RegisterType<ICpcaService, CpcaService>(TypeLifetime.PerContainer)
                .RegisterType<Ipp.Logic.ISubmissionService, PrintJobSubmissionService>(TypeLifetime.PerContainer)
                .RegisterType<ISubmissionHandlerFactory, SubmissionHandlerFactory>(TypeLifetime.PerContainer)
                .RegisterType<IDeviceSelectionService, DeviceSelectionService>(TypeLifetime.PerContainer)
                .RegisterType<ILocationSelectionService, LocationSelectionService>(TypeLifetime.PerContainer)
                .RegisterType<IDiagnosticsService, DiagnosticsService>(TypeLifetime.PerContainer);
        }

        public static IUnityContainer RegisterLogicForIppServer(this IUnityContainer container)
        {
            // Starts from the bare container rather than the smart client set, so none of the
            // smart client registrations are added for the IPP server; six interfaces are
            // registered here.
            return container
                .RegisterType<Ipp.Logic.ISubmissionService, WebSubmissionSubmissionService>(TypeLifetime.PerContainer)
                .RegisterType<IWebSubmissionTokenService, WebSubmissionTokenService>(TypeLifetime.PerContainer)
                .RegisterType<IPrintJobManager, Implementation.Shell.ShellPrintJobManager>(TypeLifetime.PerContainer)
                .RegisterType<IPeerAuthorizationService, Implementation.Shell.ShellPeerAuthorizationService>(TypeLifetime.PerContainer)
                .RegisterType<INameService, Implementation.Shell.ShellNameService>(TypeLifetime.PerContainer)
                .RegisterType<IDiagnosticsService, DiagnosticsService>(TypeLifetime.PerContainer);
        }

        /// <summary>
        /// Not reached through RegisterLogic; registers just the name service.
        /// </summary>
        public static IUnityContainer RegisterLogicForSmartClientInstallation(this IUnityContainer container)
        {
            return container
                .RegisterType<INameService, NameService>(TypeLifetime.PerContainer);
        }
    }

}
