/*
 * Starts and stops the macOS status-bar app. The constructor applies localization, runs the
 * single-instance guard and fills the Unity container before startup configuration runs;
 * DidFinishLaunching then resolves everything from that container. Launch checks the configuration
 * files, builds the status-bar menu, starts the background services with one shared cancellation
 * token and keeps their tasks, then may run the auto-update flow. WillTerminate undoes this: it
 * cancels the token, disposes the UI helpers, awaits each stored task and disposes the container
 * last. Any launch exception inside the try shows a startup-failed alert and quits.
 */
using AppKit;
using Foundation;
using System;
using System.Diagnostics;
using System.Threading;
using Unity;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClientMac.Logic.Cups;
using FenriVo.SmartClientMac.Logic.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Immutable;
using FenriVo.SmartClientMac.View;
using FenriVo.Utility.System;
using FenriVo.Utility.System.Threading;
using FenriVo.SmartClient.Shared.Logic.AutoUpdate;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClientMac.Logic;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.SmartClient.Shared.WebApi;
using FenriVo.SmartClientMac.Helpers;
using FenriVo.SmartClientMac.Helpers.Notifications;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using FenriVo.SmartClient.Shared.Logic.Peer;

namespace FenriVo.SmartClientMac {
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under the name AppDelegate.
    /// </summary>
    [Register("AppDelegate")]
    public sealed class AppDelegate : NSApplicationDelegate {
        /// <summary>
        /// These fields are only set during DidFinishLaunching and stay null before it, hence the
        /// null checks and ! operators in later methods.
        /// </summary>
        private StatusBarMenu? statusBarMenu;
        private ILogger? logger;
        private IDialogs? dialogs;
        private NotificationManager? notificationManager;
        private IAutoUpdateService? autoUpdateService;

        /// <summary>
        /// Owned by this delegate: filled in the constructor and disposed at the end of
        /// WillTerminate, after every stored task has finished.
        /// </summary>
        private readonly IUnityContainer container = new UnityContainer();
        /// <summary>
        /// One token is shared by every started service and the status-bar menu, and is cancelled
        /// once in WillTerminate.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new();
        /// <summary>
        /// Starts empty, so WillTerminate has nothing to await if launch failed before the services
        /// were started.
        /// </summary>
        private ImmutableArray<Task> registeredTasks = ImmutableArray<Task>.Empty;

        public AppDelegate() {
            Localization.Apply();
            SingleInstanceGuard.EnsureSingleInstance();
            // The run mode and logging setup held by MainClass decide which implementations the
            // Register* chain puts into the container.
            RegisterTypes(MainClass.RunMode, MainClass.Logging);
            StartupConfiguration.ConfigureOnStartup(); // This has to be performed after types are registered!
        }

        public override async void DidFinishLaunching(NSNotification notification) {
            // Resolved first so every later step, including the failure path, can log.
            logger = container.Resolve<ILogger>();

            logger.Trace($"Called {nameof(DidFinishLaunching)}, UICulture is {Thread.CurrentThread.CurrentUICulture}");

            // The observer only logs; the actual shutdown still runs through WillTerminate.
            NSWorkspace.Notifications.ObserveWillPowerOff(HandleWillPowerOff);

            // Dialogs is given this delegate and the container, and is registered as an instance
            // so later resolutions get this same IDialogs.
            dialogs = new Dialogs(NSStoryboard.FromName("Main", null!), this, container);
            container.RegisterInstance(dialogs);

            // Runs before the try block, so unreadable configuration files are reported by their
            // own dialogs rather than by the generic startup-failed alert.
            ValidateConfigurationFileReadability(container, dialogs, logger);
            
            try {
                var globalConfiguration = container.Resolve<IGlobalConfiguration>();
                autoUpdateService = container.Resolve<IAutoUpdateService>();

                statusBarMenu = ConstructStatusBarMenu();

                WithoutSynchronizationContext.Invoke(() => {
                    // The tasks are kept so WillTerminate can await each one after cancelling the
                    // shared token.
                    registeredTasks = ImmutableArray.Create(
                        container.Resolve<IPrinterMonitoringManager>().StartPrinterMonitoringAsync(cancellation.Token),
                        container.Resolve<ICupsBackendConnector>().StartReceiverAsync(cancellation.Token),
                        container.Resolve<IWebApiManager>().StartHostingAsync(cancellation.Token),
                        container.Resolve<IPeerRegistrationService>().StartRegistrationLoopAsync(cancellation.Token),
                        container.Resolve<IEmergencyModeService>().StartEmergencyModeStatusRetrievalAsync(cancellation.Token),
                        // Only the mode with an IPP server registers the submission queue.
                        container.IsRegistered<IPrintJobSubmissionService>() ? container.Resolve<IPrintJobSubmissionService>().StartQueueAsync(cancellation.Token) : Task.CompletedTask,
                        container.Resolve<IDeviceManagementService>().StartDevicesRetrievalAsync(cancellation.Token));
                });

                // Created after the services start; WillTerminate disposes it if it exists.
                notificationManager = new NotificationManager(autoUpdateService, logger);

                // When the launch arguments ask for it, an update-completed notification is posted
                // with the package version.
                var arguments = CommandLineOptions.EvaluateNotificationCommandlineArguments(NSProcessInfo.ProcessInfo.Arguments);
                if (arguments.ShowUpdateCompletedNotification) {
                    notificationManager.InformationalNotificationCategory.CreateUpdateCompletedNotification(globalConfiguration.PackageVersion!);
                }

                WriteSmartClientStartupLogEntry();

                // Public print mode skips auto-update entirely, including the event subscription
                // that would close the app.
                if (!globalConfiguration.UsePublicPrintMode) {
                    autoUpdateService.AutoUpdateStarted += HandleAutoUpdateStarted;
                    await StartAutoUpdateAsync();
                }
            }
            catch (Exception exception) {
                // Any exception from resolving or starting a service ends up here; the app shows
                // the alert and quits without asking for confirmation.
                logger.Error(exception, $"An exception occurred while trying to launch the program: {exception.Message}");

                dialogs.ShowAlert(FenriVo.SmartClient.Shared.Resources.StartupFailed.Title, FenriVo.SmartClient.Shared.Resources.StartupFailed.Message);
                Terminate(false);
            }
        }

        /// <summary>
        /// With showConfirmQuitDialog true, the user is asked first and nothing happens if they
        /// decline. Termination is dispatched to the main thread because callers such as
        /// HandleAutoUpdateStarted run on a thread-pool thread.
        /// </summary>
        public void Terminate(bool showConfirmQuitDialog) {
            if (showConfirmQuitDialog && !dialogs!.ShowConfirmQuitDialog()) {
                return;
            }
            InvokeOnMainThread(() => NSApplication.SharedApplication.Terminate(null!));
        }

        /// <summary>
        /// Returning Now lets AppKit quit at once without deferring termination.
        /// </summary>
        public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) {
            return NSApplicationTerminateReply.Now;
        }

        public override void WillTerminate(NSNotification notification) {
            logger!.Trace($"Called {nameof(WillTerminate)}");

            try {
                if (autoUpdateService != null) {
                    // Unsubscribed first so an update event can't call Terminate again while
                    // shutdown is in progress.
                    autoUpdateService.AutoUpdateStarted -= HandleAutoUpdateStarted;
                }

                // Cancelled before waiting, so the loops started with this token can end before
                // they are awaited below.
                cancellation.Cancel();

                notificationManager?.Dispose();
                statusBarMenu?.Dispose();

                // Blocks WillTerminate until every task has been awaited in turn; a faulted task
                // is logged and the remaining ones are still awaited.
                WithoutSynchronizationContext.AwaitSynchronously(async () => {
                    foreach (var registeredTask in registeredTasks.Where(registeredTask => registeredTask != null)) {
                        try {
                            await registeredTask;
                        }
                        catch (OperationCanceledException) {
                            // Cancellation is the normal way for a loop to end on shutdown.
                        }
                        catch (Exception exception) {
                            logger.Error(exception, $"Error while trying to complete task.");
                        }
                    }
                });

                // Disposed last, once no started task can still use services resolved from it.
                container.Dispose();
            }
            catch (Exception exception) {
                // Shutdown errors are logged, not thrown out of the AppKit callback.
                logger.Error(exception, $"{nameof(WillTerminate)} failed: {exception.Message}");
            }
        }

        /// <summary>
        /// Relies on dialogs already being set, so it is only called after DidFinishLaunching
        /// creates them.
        /// </summary>
        private StatusBarMenu ConstructStatusBarMenu() {
            return new StatusBarMenu(this,
                dialogs!,
                container.Resolve<IPeerAuthorizationService>(),
                container.Resolve<IMainViewModel>(),
                container.Resolve<IResourceCatalogService>(),
                cancellation.Token);
        }

        private void HandleAutoUpdateStarted(object? sender, AutoUpdateStartedEventArgs e) {
            logger!.Info("Closing application because update was started.");
            // The one-second delay runs on a thread-pool thread; Terminate(false) then quits
            // without asking the user.
            Task.Run(async () => {
                await Task.Delay(TimeSpan.FromSeconds(1));
                Terminate(false);
            });
        }

        private void HandleWillPowerOff(object? sender, NSNotificationEventArgs e) {
            logger!.Info("Closing application because PowerOff was detected.");
        }

        /// <summary>
        /// Each Register* extension returns the container, so the chain fills a single container.
        /// The run mode decides which variants are registered, for example whether
        /// IPrintJobSubmissionService exists at all.
        /// </summary>
        private void RegisterTypes(RunMode runMode, ILogging logging) {
            container
                .RegisterInfrastructure(logging)
                .RegisterConfigurationData(runMode)
                .RegisterCommonConfigurationData(runMode)
                .RegisterRemoteData(runMode)
                .RegisterLogic(runMode)
                .RegisterLogicForMac(runMode)
                .RegisterWebApi()
                .RegisterViewModel();
        }

        private void WriteSmartClientStartupLogEntry() {
            var globalConfiguration = container.Resolve<IGlobalConfiguration>();

            logger!.Info("Starting uniFLOW SmartClient " + globalConfiguration.ProductVersion?.Value ?? string.Empty);

            // Installer name and package version are logged only when they are present.
            globalConfiguration.InstallerName.IfNotNull((name) => {
                logger.Info("uniFLOW SmartClient Installer package name: " + name.Value);
            });
            globalConfiguration.PackageVersion.IfNotNull((version) => {
                logger.Info("uniFLOW SmartClient Installer package version: " + version.Value);
            });
        }

        /// <summary>
        /// An install is tried only when the app was auto-launched and the local peer configuration
        /// marks the update to launch on start. A successful install returns without a check;
        /// otherwise it falls through to a normal update check.
        /// </summary>
        private async Task StartAutoUpdateAsync() {
            // When update was launched automatically, check if the delayed update needs to be installed.
            if (MainClass.IsAutoLaunched && container.Resolve<ILocalPeerConfiguration>().AutoUpdate.LaunchUpdateOnStart) {
                logger!.Info("Installing delayed update...");

                if (await autoUpdateService!.TryInstallUpdateAsync()) {
                    // Stop here, the update will restart SmartClient at its end.
                    return;
                }

                logger.Info("Installing delayed update failed.");
            }

            logger!.Info("Checking for update.");
            autoUpdateService!.StartCheckForUpdate();
        }

        /// <summary>
        /// Resolving each configuration type reads its file. The global and peer files are required
        /// and end the app when unreadable; the other three files can be deleted by the user
        /// instead.
        /// </summary>
        private void ValidateConfigurationFileReadability(IUnityContainer container, IDialogs dialogs, ILogger logger) {
            var systemConfiguration = container.Resolve<ISystemConfiguration>();

            WarnAndTerminateIfConfigurationFileUnreadable<IGlobalConfiguration>(container, dialogs, logger, systemConfiguration.GlobalConfigurationPath);
            WarnAndTerminateIfConfigurationFileUnreadable<IPeerConfiguration>(container, dialogs, logger, systemConfiguration.PeerConfigurationPath);

            AskToDeleteIfConfigurationFileUnreadable<ILocalPeerConfiguration>(container, dialogs, logger, systemConfiguration.LocalPeerConfigurationPath);
            AskToDeleteIfConfigurationFileUnreadable<IEmergencyModeConfiguration>(container, dialogs, logger, systemConfiguration.EmergencyModeConfigurationPath);
            AskToDeleteIfConfigurationFileUnreadable<IUniversalOutputQueueIppConfiguration>(container, dialogs, logger, systemConfiguration.UniversalOutputQueueIppConfigurationPath);
        }

        private void WarnAndTerminateIfConfigurationFileUnreadable<T>(IUnityContainer container, IDialogs dialogs, ILogger logger, FileInfo info) {
            try {
                // The resolved value is discarded, because resolving is only used to test whether
                // the file can be read.
                container.Resolve<T>();
            }
            catch (ResolutionFailedException exception) {
                logger.Error(exception, $"File {info.FullName} could not be read: {exception.Message}.");
                dialogs.ShowAlert(FenriVo.SmartClient.Shared.Resources.StartupFailed.Title, 
                    string.Format(FenriVo.SmartClient.Shared.Resources.StartupFailed.NonDeletableConfigFileSpecificMessage, info.Name));
                Terminate(false);
            }
        }
        /// <summary>
        /// In the info dialog, Yes deletes the unreadable file through FileInfo.Delete, and No
        /// quits the app without confirmation.
        /// </summary>
        private void AskToDeleteIfConfigurationFileUnreadable<T>(IUnityContainer container, IDialogs dialogs, ILogger logger, FileInfo info) {
            try {
                container.Resolve<T>();
            }
            catch (ResolutionFailedException exception) {
                logger.Warn(exception, $"File {info.FullName} could not be read: {exception.Message}.");
                dialogs.ShowInfo(FenriVo.SmartClient.Shared.Resources.StartupFailed.Title,
                    string.Format(FenriVo.SmartClient.Shared.Resources.StartupFailed.DeletableConfigFileSpecificMessage, info.Name),
                [
                    new ButtonConfiguration(FenriVo.SmartClient.Shared.Resources.YesButton, info.Delete),
                    new ButtonConfiguration(FenriVo.SmartClient.Shared.Resources.NoButton, () => Terminate(false))
                ]);
            }
        }
    }
}
