/*
 * Comparable string wrapper whose value passes ThrowIfNullOrWhiteSpace before it reaches the base.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

using FenriVo.Utility.System;

public sealed class ProductVersion : StrongComparableReferenceType<string>
{
    public ProductVersion(string value) : base(value.ThrowIfNullOrWhiteSpace())
    {
    }
}
