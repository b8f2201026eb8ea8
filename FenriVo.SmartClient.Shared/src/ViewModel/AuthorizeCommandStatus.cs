/*
 * Tracks an authorize command from its initial state through progress to success or failure.
 */
namespace FenriVo.SmartClient.Shared.ViewModel;

public enum AuthorizeCommandStatus
{
    Initial,
    InProgress,
    Success,
    Failure
}
