/*
 * Wraps the title of a notification as its own string type.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class NotificationTitle : StrongReferenceType<string>
{
    public NotificationTitle(string value) : base(value)
    {
    }
}
