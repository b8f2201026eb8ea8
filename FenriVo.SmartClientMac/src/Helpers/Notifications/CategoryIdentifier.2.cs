/*
 * Gives notification category names their own type on top of StrongEquatableReferenceType<string>.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class CategoryIdentifier : StrongEquatableReferenceType<string>
{
    public CategoryIdentifier(string value) : base(value)
    {
    }
}
