/*
 * Typed wrapper for a package version string; the value passes through ThrowIfNullOrWhiteSpace
 * before the base type receives it.
 */
using JetBrains.Annotations;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Configuration
{
    public sealed class SmartClientPackageVersion : StrongComparableReferenceType<string>
    {
        public SmartClientPackageVersion(string value)
            : base(value.ThrowIfNullOrWhiteSpace(nameof(value)))
        {
        }
    }
}
