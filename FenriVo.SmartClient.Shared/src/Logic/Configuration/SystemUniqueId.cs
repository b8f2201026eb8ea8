/*
 * Guid-backed identifier with a static check that rejects unparsable text, the empty Guid and the
 * all-F Guid.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

using System;
using FenriVo.Utility.System;

public sealed class SystemUniqueId : StrongGuid<SystemUniqueId>
{
    private static readonly Guid InvalidId = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");

    public SystemUniqueId(Guid value) : base(value)
    {
    }

    /// <summary>
    /// The constructor does not call this check.
    /// </summary>
    public static bool IsValid(string value) => Guid.TryParse(value, out Guid id) && id != Guid.Empty && id != InvalidId;
}
