/*
 * Wraps a notification category name as a distinct equatable string type.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class CategoryIdentifier : StrongEquatableReferenceType<string>
{
    public CategoryIdentifier(string value) : base(value)
    {
    }
}
