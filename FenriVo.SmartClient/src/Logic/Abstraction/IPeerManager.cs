namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System;
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Logic.Events;

    /// <summary>
    /// Provides a high level model of all aspects of the peers state
    /// </summary>
    [PublicAPI("Provides a high level model of all aspects of the peers state")]
    public interface IPeerManager
    {
        /// <summary>
        /// Event that is fired when peer's IsRegistered value changes
        /// </summary>
        event EventHandler<IPeerManager, EventArgs> RegistrationChanged;

        /// <summary>
        /// Event that is fired when peer's IsCurrentlyRefreshing value changes
        /// </summary>
        event EventHandler<IPeerManager, EventArgs> CurrentlyRefreshingChanged;

        /// <summary>
        /// Event that is fired when peer's HasAccessToken value changes
        /// </summary>
        event EventHandler<IPeerManager, EventArgs> HasAccessTokenChanged;

        /// <summary>
        /// Gets a value indicating whether peer has registration information and is eligible for authentication
        /// </summary>
        bool IsRegistered { get; }

        /// <summary>
        /// Gets a value indicating whether peer is currently refreshing its token
        /// </summary>
        bool IsCurrentlyRefreshing { get; }

        /// <summary>
        /// Gets a value indicating whether peer has an access token
        /// </summary>
        bool HasAccessToken { get; }

        /// <summary>
        /// Gets the UniFLOW Management Server that the peer is registering to
        /// </summary>
        string ManagementServer { get; }

        /// <summary>
        /// Gets the peer's unique client identifier
        /// </summary>
        Guid PeerId { get; }

        /// <summary>
        /// Re-registers peer with new peer Id and no location; The access token will be removed
        /// to interrupt refreshing and force re-authorizing the user account.
        /// </summary>
        void ReRegister();

        /// <summary>
        ///  Update the peer location
        /// </summary>
        /// <param name="locationId">The location id</param>
        void UpdateLocation(string locationId);

        /// <summary>
        /// Reset the location to the init state (location unknown/being determined)
        /// </summary>
        void ResetLocation();

        /// <summary>
        /// Get show location popup
        /// </summary>
        bool GetShowLocationPopup();

        /// <summary>
        /// Get the name of the location assign to the peer
        /// </summary>
        string GetLocationName();
    }
}
