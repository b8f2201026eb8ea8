/*
 * Wraps a notification request identifier string in its own type.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class NotificationIdentifier : FenriVo.Utility.System.StrongEquatableReferenceType<string>
{
    public NotificationIdentifier(string value)
        : base(value)
    {
    }
}
