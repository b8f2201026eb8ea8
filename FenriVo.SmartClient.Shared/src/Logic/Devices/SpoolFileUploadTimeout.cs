/*
 * Holds a spool file upload timeout; values outside one second to five minutes are rejected.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System;
using FenriVo.Utility.System;

public sealed class SpoolFileUploadTimeout : StrongValueType<TimeSpan>
{
    public SpoolFileUploadTimeout(TimeSpan value)
        : base(value)
    {
        value.ThrowIfOutOfRange(TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(5));
    }
}
