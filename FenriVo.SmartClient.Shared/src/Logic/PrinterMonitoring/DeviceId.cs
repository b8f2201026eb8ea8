/*
 * Wraps a Guid as a distinct device id type, adding no checks.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public sealed class DeviceId : StrongValueType<Guid>
{
    public DeviceId(Guid value) : base(value)
    {
    }
}
