/*
 * Metadata of a stored print job; DeviceId is the one property with a setter.
 */
using System;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IPrintJobInfo
    {
        GlobalPrintJobId GlobalId { get; }

        PrintJobId Id { get; }

        DeviceId DeviceId { get; set; }

        string Name { get; }

        DateTime Time { get; }

        string PrinterName { get; }

        bool HasAnalysisResult { get; }

        uint Copies { get; }

        uint Pages { get; }

        string PageSizeName { get; }

        bool IsColored { get; }

        /// <summary>
        /// Unsigned 64-bit, the same underlying type as the ulong finishing-code enums.
        /// </summary>
        ulong Finishing { get; }

        bool HasSpoolFile { get; }
    }
}
