/*
 * Wraps a notification request identifier as a distinct equatable string type.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class NotificationIdentifier : StrongEquatableReferenceType<string>
{
    public NotificationIdentifier(string value) : base(value)
    {
    }
}
