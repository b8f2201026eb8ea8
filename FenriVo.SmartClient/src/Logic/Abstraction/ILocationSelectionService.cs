namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;

    /// <summary>
    /// Service for handling user location assignment (used by user registration and peer location change).
    /// </summary>
    [PublicAPI("Service used to determine the current location of a user.")]
    public interface ILocationSelectionService
    {
        /// <summary>
        /// Tries asynchronously to select a location.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task<bool> TrySelectLocationIfNecessaryAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Handle callback from location selection window.
        /// </summary>
        /// <param name="hasSelectedLocation">Determines whether the user has selected a location or not.</param>
        /// <param name="locationId">In case the user has selected a location, the logic provides the location id is returned here.</param>
        void LocationSelectionWindowCallback(bool hasSelectedLocation, string locationId);
    }
}
