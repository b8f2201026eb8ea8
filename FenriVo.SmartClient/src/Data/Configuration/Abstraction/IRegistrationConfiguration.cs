namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using System;
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Logic.Implementation;

    /// <summary>
    /// Central interface for accessing registration configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access all peer registration configuration values.")]
    public interface IRegistrationConfiguration
    {
        /// <summary>Gets the UniFLOW Management Server.</summary>
        string ManagementServer { get; }

        /// <summary>Gets the peer's identifier.</summary>
        Guid PeerId { get; }

        /// <summary>Gets a value indicating whether to show the location popup.</summary>
        bool ShowLocationPopup { get; }

        /// <summary>Gets the peer's current location.</summary>
        PeerLocation Location { get; }

        /// <summary>Gets the peer's current location's user-visible name.</summary>
        string LocationName { get; }

        /// <summary>
        /// Update peer registration.
        /// </summary>
        /// <param name="peerId">Peer's unique client identifier</param>
        /// <param name="location">Peer's location</param>
        /// <param name="locationName">Name of the location</param>
        /// <param name="showLocationPopup">Show location popup</param>
        void UpdatePeerRegistration(Guid peerId, PeerLocation location, string locationName, bool showLocationPopup);
    }
}
