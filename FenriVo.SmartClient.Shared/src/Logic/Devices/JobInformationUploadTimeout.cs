/*
 * Holds a job information upload timeout; the constructor rejects values outside one second to
 * five minutes.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System;
using FenriVo.Utility.System;

public sealed class JobInformationUploadTimeout : StrongValueType<TimeSpan>
{
    public JobInformationUploadTimeout(TimeSpan value)
        : base(value)
    {
        value.ThrowIfOutOfRange(TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(5));
    }
}
