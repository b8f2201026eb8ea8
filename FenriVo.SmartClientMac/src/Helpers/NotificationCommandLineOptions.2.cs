/*
 * Carries one flag from EvaluateNotificationCommandlineArguments: whether the update-completed
 * notification was requested.
 */
namespace FenriVo.SmartClientMac.Helpers;

public sealed class NotificationCommandLineOptions
{
    public NotificationCommandLineOptions(bool showUpdateCompletedNotification)
    {
        ShowUpdateCompletedNotification = showUpdateCompletedNotification;
    }

    public bool ShowUpdateCompletedNotification { get; }
}
