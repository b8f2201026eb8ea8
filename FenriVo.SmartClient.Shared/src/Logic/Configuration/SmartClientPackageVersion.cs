/*
 * Comparable wrapper holding a package version string, checked with ThrowIfNullOrWhiteSpace before
 * the base keeps it.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

using FenriVo.Utility.System;

public sealed class SmartClientPackageVersion : StrongComparableReferenceType<string>
{
    public SmartClientPackageVersion(string value) : base(value.ThrowIfNullOrWhiteSpace())
    {
    }
}
