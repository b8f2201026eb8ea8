/*
 * Keeps the peer's registration data in properties with private setters, which Json.NET fills from
 * the JSON keys in the attributes. UpdatePeerRegistration compares its five arguments with the
 * stored values and raises ConfigurationChanged once if any of them differ. Subscribers to that
 * event are the only ones told about a change, and UpdateManagementServer changes its value
 * without telling them.
 */
using Newtonsoft.Json;

using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Peer.Internal;

using System;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    internal sealed class RegistrationConfiguration : IRegistrationConfiguration
    {
        /// <summary>
        /// Stored under the JSON key PeerLocation, not Location. The default from WithoutLocationId
        /// is what the first UpdatePeerRegistration call compares against.
        /// </summary>
        [JsonProperty("PeerLocation")]
        public PeerLocation Location { get; private set; } = PeerLocation.WithoutLocationId();

        public RegistrationConfiguration()
        {
        }

        public event EventHandler ConfigurationChanged;

        [JsonProperty("ManagementServer")]
        public String ManagementServer { get; private set; }

        [JsonProperty("PeerId")]
        public Guid PeerId { get; private set; }

        [JsonProperty("ShowLocationPopup")]
        public bool ShowLocationPopup { get; private set; }

        [JsonProperty("LocationName")]
        public String LocationName { get; private set; }

        [JsonProperty("TenantSerial")]
        public String TenantSerial { get; private set; }

        private void NotifyConfigurationChanged()
        {
            // Copying the handler to a local first means a subscriber removed after the null check
            // cannot cause a null call.
            var handler = ConfigurationChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void UpdatePeerRegistration(Guid peerId, PeerLocation location, String locationName, bool showLocationPopup, String tenantSerial)
        {
            // The event is raised only when something actually differs, which avoids a save on
            // each repeated registration. Location uses the != operator of PeerLocation.
            bool updateRegistration = (peerId != PeerId || location != Location || locationName != LocationName || showLocationPopup != ShowLocationPopup || tenantSerial != TenantSerial);
            if (updateRegistration)
            {
                // All five fields are written before the event, so listeners see the whole new
                // registration and never a partly updated one.
                PeerId = peerId;
                Location = location;
                LocationName = locationName;
                ShowLocationPopup = showLocationPopup;
                TenantSerial = tenantSerial;

                NotifyConfigurationChanged();
            }
        }

        /// <summary>
        /// This intentionally raises no event. The caller decides whether the change gets
        /// persisted.
        /// </summary>
        internal void UpdateManagementServer(string managementServer)
        {
            // The value is assigned without comparing it to the old one.
            ManagementServer = managementServer;
        }
    }
}
