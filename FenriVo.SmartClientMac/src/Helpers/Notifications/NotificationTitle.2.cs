/*
 * Wraps a notification title string in its own type.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class NotificationTitle : FenriVo.Utility.System.StrongReferenceType<string>
{
    public NotificationTitle(string value)
        : base(value)
    {
    }
}
