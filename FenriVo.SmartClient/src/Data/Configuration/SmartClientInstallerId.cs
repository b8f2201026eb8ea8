/*
 * Typed wrapper for an installer Guid; the constructor accepts any value, Guid.Empty included,
 * without checks.
 */
using System;
using JetBrains.Annotations;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Configuration
{
    public sealed class SmartClientInstallerId : StrongGuid<SmartClientInstallerId>
    {
        public SmartClientInstallerId(Guid value)
            : base(value)
        {
        }
    }
}
