/*
 * Wraps the body text of a notification as its own string type.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class NotificationText : StrongReferenceType<string>
{
    public NotificationText(string value) : base(value)
    {
    }
}
