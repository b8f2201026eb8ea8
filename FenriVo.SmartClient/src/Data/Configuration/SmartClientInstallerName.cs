/*
 * Typed wrapper for an installer name string; the value passes through ThrowIfNullOrWhiteSpace
 * before the base type receives it.
 */
using JetBrains.Annotations;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Configuration
{
    public sealed class SmartClientInstallerName : StrongComparableReferenceType<string>
    {
        public SmartClientInstallerName(string value)
            : base(value.ThrowIfNullOrWhiteSpace(nameof(value)))
        {
        }
    }
}
