/*
 * Wraps a notification body string in its own type.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class NotificationText : FenriVo.Utility.System.StrongReferenceType<string>
{
    public NotificationText(string value)
        : base(value)
    {
    }
}
