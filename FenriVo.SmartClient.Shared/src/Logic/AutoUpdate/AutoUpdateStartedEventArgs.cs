/*
 * Immutable payload carrying a single flag, fixed at construction, for an update-start
 * notification.
 */
namespace FenriVo.SmartClient.Shared.Logic.AutoUpdate;

public sealed class AutoUpdateStartedEventArgs
{
    public AutoUpdateStartedEventArgs(bool isSilentUpdate)
    {
        IsSilentUpdate = isSilentUpdate;
    }

    public bool IsSilentUpdate { get; }
}
