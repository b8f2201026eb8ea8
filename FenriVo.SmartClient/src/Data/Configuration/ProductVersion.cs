/*
 * Wraps a product version string; the value passes through ThrowIfNullOrWhiteSpace before the base
 * type receives it.
 */
using JetBrains.Annotations;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Configuration
{
    public sealed class ProductVersion : StrongComparableReferenceType<string>
    {
        public ProductVersion(string value)
            : base(value.ThrowIfNullOrWhiteSpace(nameof(value)))
        {
        }
    }
}
