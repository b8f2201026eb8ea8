using FenriVo.Utility.IO;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents the configuration for a print job, including user details, job settings, and finishing options.
/// </summary>
#nullable disable
internal class CpcaJobInformation : ICpcaJobInformation
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CpcaJobInformation"/> class.
    /// </summary>
    /// <param name="username">The username of the job submitter.</param>
    /// <param name="jobname">The name of the print job.</param>
    /// <param name="boxNumber">The optional box (account) number for billing or access control.</param>
    /// <param name="forceMonochrome">Indicates whether to force monochrome printing (LowInk feature).</param>
    /// <param name="copyCount">The number of copies to print.</param>
    /// <param name="duplexMode">The duplex settings to apply.</param>
    /// <param name="stapling">The stapling configuration for the print job.</param>
    /// <param name="holePunch">The hole punch configuration for the print job.</param>
    public CpcaJobInformation(
        string username,
        string jobname,
        ushort? boxNumber,
        bool forceMonochrome,
        ushort copyCount,
        DuplexMode duplexMode,
        Stapling stapling,
        HolePunch holePunch)
    {
        // Only the strings are checked; the box number may be null to mean none, and stapling or
        // punching may be their None values.
        username.ThrowIfNull(nameof(username));
        jobname.ThrowIfNull(nameof(jobname));

        Username = username;
        Jobname = jobname;
        BoxNumber = boxNumber;
        ForceMonochrome = forceMonochrome;
        // CopyCount is stored as given; the envelope writer adds collation only when it is above
        // 1.
        CopyCount = copyCount;
        DuplexMode = duplexMode;
        // Stapling.None and HolePunch.None are the "off" values compared against when the envelope
        // is written.
        Stapling = stapling;
        HolePunch = holePunch;
    }

    /// <summary>
    /// The username of the job submitter used for billing purposes.
    /// </summary>
    public string Username { get; }

    /// <summary>
    /// The name of the job used to identify the print job.
    /// </summary>
    /// <remarks>
    ///  The Jobname information is limited to 32 bytes. Black-listed characters include &lt;, &gt;, ?, &amp;, ,,; and #.
    ///  Allowed characters are controlled by the device. If this information includes
    ///  illegal characters, all characters from the illegal character to the subsequent
    ///  characters within 32 bytes can be deleted by the device.
    /// </remarks>

    public string Jobname { get; }

    /// <summary>
    /// Optional box number (account number) used for billing purposes.
    /// Used if the Smart device supports it.
    /// </summary>
    /// <remarks>
    ///  This is an optional member and may not be supplied to the device at all. All box numbers (or account numbers) are declared as 16-bit unsigned values in the CPCA specification
    ///  and therefore must be in the range of 0 to 65535. MFD manufacturers are not required to support any particular range of box/account numbers.
    ///  They are free to use the full range of available values or some sub-range of it. They are also free to exclude any particular set of values.
    /// </remarks>
    public ushort? BoxNumber { get; }

    /// <summary>
    /// Forces monochrome printing to reduce ink usage (feature will not apply to black-and-white documents)
    /// </summary>
    public bool ForceMonochrome { get; }

    /// <summary>
    /// Number of copies of the print job
    /// </summary>
    public ushort CopyCount { get; }

    /// <summary>
    /// Duplex setting to be applied to the print job
    /// </summary>
    public DuplexMode DuplexMode { get; }

    /// <summary>
    /// Stapling setting to be applied to the print job
    /// </summary>
    public Stapling Stapling { get; }

    /// <summary>
    /// Hole punch setting to be applied to the print job
    /// </summary>
    public HolePunch HolePunch { get; }
}
