using FenriVo.Utility;
using System;
using System.Diagnostics.CodeAnalysis;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

/// <summary>
/// Represents a printer.
/// </summary>
public interface IPrinter : IEquatable<IPrinter>, IDisposable
{
    /// <summary>
    /// The name of the printer as configured in CUPS.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// The value of the "info" attribute of the printer in CUPS.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// The printer name to be shown to the user.
    /// </summary>
    /// <remarks>
    /// This property returns the value of the "printer-name" attribute if this printer is a remote printer, 
    /// and returns the value of the <see cref="Description"/> property if this printer is a local printer.
    /// <br/>
    /// A remote printer is a printer that is of type CUPS_PRINTER_REMOTE or CUPS_PRINTER_IMPLICIT in CUPS.
    /// A local printer is a printer that is not a remote printer. 
    /// </remarks>
    string DescriptiveName { get; }

    /// <summary>
    /// The printer name containing all available information about the printer to be shown to the user. 
    /// </summary>
    /// <remarks>
    /// If the device's metadata includes "location", "department", "building", "building floor", or "location hint," the values are concatenated into a semicolon-separated string.
    /// If the device's metadata is empty or doesn't contain any of these items, the value is identical to <see cref="DescriptiveName" />.
    /// </remarks>
    string FullName { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this printer is monitored.
    /// </summary>
    bool IsMonitored { get; set; }

    /// <summary>
    /// Creates a deep copy of this printer.
    /// </summary>
    IPrinter Clone();

    /// <summary>
    /// Pauses the printer.
    /// </summary>
    void Pause();

    /// <summary>
    /// Resumes the printer.
    /// </summary>
    void Resume();

    /// <summary>
    /// Gets all print jobs of this printer that are "pending" or "processing".
    /// </summary>
    IPrintJobs GetAllJobs();

    /// <summary>
    /// Gets all print jobs of this printer that are not "held".
    /// </summary>
    IPrintJobs GetActiveJobs();

    /// <summary>
    /// Gets all print jobs of this printer that are not "processing" and deletes them.
    /// </summary>
    /// <exception cref="UserDeviceException"></exception>
    void RemoveJobs();

    /// <summary>
    /// Gets a single print job of this printer.
    /// </summary>
    IPrintJob GetJob(uint id);
}
