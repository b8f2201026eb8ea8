/*
 * Exposes the peer manager's registration, refresh and access-token state as observable values for
 * the main view, and opens the status view through ShowStatusCommand. Each value is seeded from
 * the peer manager in the constructor. After that, a handler on the matching change event keeps it
 * current by reading the property again rather than using the event arguments.
 * ShouldShowGlobalConfirmQuitDialog starts true, and nothing in this class changes it.
 */
namespace FenriVo.SmartClient.ViewModel.Implementation
{
    using System;
    using Abstraction;
    using Data.Configuration;
    using Infrastructure.System;
    using Logic.Abstraction;
    using FenriVo.Utility.Contracts;
    using FenriVo.Utility.Linq;
    using FenriVo.ViewModel.ComponentModel;
    using FenriVo.ViewModel.Input;

    internal sealed class MainViewModel : ViewModelBase, IMainViewModel
    {
        private readonly IPeerManager peerManager;
        private readonly IDialogs dialogs;

        public IValue<bool> ShouldShowGlobalConfirmQuitDialog { get; } = new Value<bool>(true);

        public MainViewModel(
            IPeerManager peerManager, 
            IDialogs dialogs)
        {
            // Both dependencies are required; a null argument raises ArgumentNullException before
            // anything is stored or subscribed.
            Contract.Requires<ArgumentNullException>(peerManager != null);
            Contract.Requires<ArgumentNullException>(dialogs != null);

            this.peerManager = peerManager;
            this.dialogs = dialogs;

            // The values are seeded before the subscriptions below, so the view starts with the
            // current state even if no change event ever fires.
            IsRegistered = new Value<bool>(this.peerManager.IsRegistered);
            IsCurrentlyRefreshing = new Value<bool>(this.peerManager.IsCurrentlyRefreshing);
            HasAccessToken = new Value<bool>(this.peerManager.HasAccessToken);

            this.peerManager.RegistrationChanged += PeerManager_RegistrationChanged;
            this.peerManager.CurrentlyRefreshingChanged += PeerManager_CurrentlyRefreshingChanged;
            this.peerManager.HasAccessTokenChanged += PeerManager_HasAccessTokenChanged;

            ShowStatusCommand = new Command(ExecuteShowStatus);
        }

        public IValue<bool> IsRegistered { get; }

        public IValue<bool> IsCurrentlyRefreshing { get; }

        public IValue<bool> HasAccessToken { get; }

        public Command ShowStatusCommand { get; }

        protected override void DisposeManaged()
        {
            peerManager.RegistrationChanged -= PeerManager_RegistrationChanged;
        }

        /// <summary>
        /// Each handler rereads one property on the peer manager and pushes it into its value, so a
        /// repeated or spurious event just reassigns the same state.
        /// </summary>
        private void PeerManager_RegistrationChanged(IPeerManager sender, EventArgs args)
        {
            IsRegistered.Value = peerManager.IsRegistered;
        }

        private void PeerManager_HasAccessTokenChanged(IPeerManager sender, EventArgs args)
        {
            HasAccessToken.Value = peerManager.HasAccessToken;
        }

        private void PeerManager_CurrentlyRefreshingChanged(IPeerManager sender, EventArgs args)
        {
            IsCurrentlyRefreshing.Value = peerManager.IsCurrentlyRefreshing;
        }

        /// <summary>
        /// Delegates to IDialogs; the command parameter is ignored.
        /// </summary>
        private void ExecuteShowStatus(object obj)
        {
            dialogs.ShowStatusView();
        }
    }
}
