/*
 * Comparable string wrapper for installer names; text goes through ThrowIfNullOrWhiteSpace before
 * the base stores it.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

using FenriVo.Utility.System;

public sealed class SmartClientInstallerName : StrongComparableReferenceType<string>
{
    public SmartClientInstallerName(string value) : base(value.ThrowIfNullOrWhiteSpace())
    {
    }
}
