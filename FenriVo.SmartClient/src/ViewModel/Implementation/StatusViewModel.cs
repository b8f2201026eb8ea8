/*
 * Presents a status snapshot: registration and refresh state, the diagnostics upload setting,
 * server name, peer id, location name, and version data from the global configuration. Refresh
 * rebuilds every value from its source. It runs once at the end of construction and again on any
 * registration, refresh or diagnostics configuration change, so each event causes a full reread
 * rather than a targeted update. ReconnectCommand and ResetLocationCommand forward to the peer
 * manager. DisposeManaged removes the three subscriptions made in the constructor.
 */
namespace FenriVo.SmartClient.ViewModel.Implementation
{
    using System;
    using Abstraction;
    using Data.Configuration.Abstraction;
    using Logic.Abstraction;
    using FenriVo.ViewModel.ComponentModel;
    using FenriVo.ViewModel.Input;

    internal sealed class StatusViewModel : ViewModelBase, IStatusViewModel
    {
        private readonly IPeerManager peerManager;
        private readonly IDialogs dialogs;
        private readonly IDiagnosticsConfiguration diagnosticsConfiguration;
        private readonly IGlobalConfiguration globalConfiguration;

        public IValue<bool> IsRegistered { get; } = new Value<bool>();

        public IValue<bool> IsCurrentlyRefreshing { get; } = new Value<bool>(false);

        public IValue<bool> IsDiagnosticsUploadEnabled { get; } = new Value<bool>(false);

        public IValue<string> ServerName { get; } = new Value<string>();

        public IValue<string> PeerId { get; } = new Value<string>();

        public IValue<string> LocationName { get; } = new Value<string>();

        public IValue<string> ProductVersion { get; } = new Value<string>();

        public IValue<string> InstallerPackageName { get; } = new Value<string>();

        public IValue<string> InstallerPackageVersion { get; } = new Value<string>();

        /// <summary>
        /// All four dependencies must be non-null; no argument is checked, and a null peerManager
        /// or diagnosticsConfiguration fails at the event subscriptions below.
        /// </summary>
        public StatusViewModel(IPeerManager peerManager, IDialogs dialogs, IDiagnosticsConfiguration diagnosticsConfiguration, IGlobalConfiguration globalConfiguration)
        {
            this.peerManager = peerManager;
            this.dialogs = dialogs;
            this.diagnosticsConfiguration = diagnosticsConfiguration;
            this.globalConfiguration = globalConfiguration;

            this.diagnosticsConfiguration.ConfigurationChanged += DiagnosticsConfigurationChanged;
            this.peerManager.RegistrationChanged += PeerManager_RegistrationChanged;
            this.peerManager.CurrentlyRefreshingChanged += PeerManager_CurrentlyRefreshingChanged;

            ReconnectCommand = new Command(ExecuteReconnect);
            ResetLocationCommand = new Command(ExecuteLocationReset);

            // Runs last, after the commands and subscriptions are in place, so every value is
            // filled in when the constructor returns.
            Refresh();
        }

        public Command ReconnectCommand { get; }

        public Command ResetLocationCommand { get; }

        protected override void DisposeManaged()
        {
            peerManager.RegistrationChanged -= PeerManager_RegistrationChanged;
            peerManager.CurrentlyRefreshingChanged -= PeerManager_CurrentlyRefreshingChanged;
            diagnosticsConfiguration.ConfigurationChanged -= DiagnosticsConfigurationChanged;
        }

        private void DiagnosticsConfigurationChanged(object sender, EventArgs args)
        {
            Refresh();
        }

        private void PeerManager_RegistrationChanged(IPeerManager sender, EventArgs args)
        {
            Refresh();
        }

        private void PeerManager_CurrentlyRefreshingChanged(IPeerManager sender, EventArgs args)
        {
            Refresh();
        }

        /// <summary>
        /// Registration state is read once into a local so that IsRegistered and PeerId agree
        /// within one refresh. While the peer is not registered, PeerId shows an empty string and
        /// the peer manager's id is not read at all. The three version fields fall back to an empty
        /// string when the configuration entry or its Value is null, so they never receive null
        /// here.
        /// </summary>
        private void Refresh()
        {
            var isRegistered = peerManager.IsRegistered;
            IsRegistered.Value = isRegistered;
            IsCurrentlyRefreshing.Value = peerManager.IsCurrentlyRefreshing;
            IsDiagnosticsUploadEnabled.Value = diagnosticsConfiguration.IsDiagnosticsUploadEnabled;
            ServerName.Value = peerManager.ManagementServer;
            PeerId.Value = isRegistered
                               ? peerManager.PeerId.ToString()
                               : string.Empty;
            ProductVersion.Value = globalConfiguration.ProductVersion?.Value ?? string.Empty;
            InstallerPackageName.Value = globalConfiguration.InstallerName?.Value ?? string.Empty;
            InstallerPackageVersion.Value = globalConfiguration.PackageVersion?.Value ?? string.Empty;
            LocationName.Value = peerManager.GetLocationName();
        }

        /// <summary>
        /// The command parameter is ignored. This view model changes its displayed values only when
        /// a subscribed event later calls Refresh.
        /// </summary>
        private void ExecuteReconnect(object obj)
        {
            peerManager.ReRegister();
        }

        private void ExecuteLocationReset(object obj)
        {
            peerManager.ResetLocation();
        }
    }
}
