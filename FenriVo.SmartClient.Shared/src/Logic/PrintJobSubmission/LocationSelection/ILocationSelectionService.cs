/*
 * Location selection. The try-select call returns Pending, Success, Failure or Aborted, and the
 * window reports back whether a location was chosen and its id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.LocationSelection;

public enum LocationSelectionStatus
{
    Pending,
    Success,
    Failure,
    Aborted
}

public interface ILocationSelectionService
{
    Task<LocationSelectionStatus> TrySelectLocationIfNecessaryAsync(CancellationToken cancellationToken);
    void LocationSelectionWindowCallback(bool hasSelectedLocation, string locationId);
};
