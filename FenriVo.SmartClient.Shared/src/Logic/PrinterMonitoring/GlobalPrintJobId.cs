/*
 * Guid-based job id checked with ThrowIfEmpty on construction; Generate creates one from a new
 * random Guid.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public sealed class GlobalPrintJobId : StrongValueType<Guid>
{
    public GlobalPrintJobId(Guid value) : base(value)
    {
        value.ThrowIfEmpty(nameof(value));
    }

    public static GlobalPrintJobId Generate()
    {
        return new(Guid.NewGuid());
    }
}
