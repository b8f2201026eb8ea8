/*
 * Typed Guid identifier with a string check that callers can run before parsing text and
 * constructing one.
 */
using System;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Configuration
{
    public sealed class SystemUniqueId : StrongGuid<SystemUniqueId>
    {
        public SystemUniqueId(Guid value)
            : base(value)
        {
        }

        private static readonly Guid InvalidId = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");

        /// <summary>
        /// Returns false for unparsable text, Guid.Empty or InvalidId, so
        /// "00000000-0000-0000-0000-000000000000" fails. The constructor applies none of these
        /// checks.
        /// </summary>
        public static bool IsValid(string value)
        {
            return Guid.TryParse(value, out var systemUniqueId) && systemUniqueId != Guid.Empty && systemUniqueId != InvalidId;
        }
    }
}
