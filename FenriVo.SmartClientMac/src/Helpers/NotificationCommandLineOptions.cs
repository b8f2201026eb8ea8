/*
 * Holds the one notification switch that EvaluateNotificationCommandlineArguments reads from the
 * arguments.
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
