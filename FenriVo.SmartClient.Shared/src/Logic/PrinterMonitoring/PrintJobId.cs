/*
 * Wraps a uint job number as its own type, with no checks.
 */
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public sealed class PrintJobId : StrongValueType<uint>
{
    public PrintJobId(uint value) : base(value)
    {
    }
}
