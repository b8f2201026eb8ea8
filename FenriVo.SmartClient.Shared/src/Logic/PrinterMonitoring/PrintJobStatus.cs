namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

/// <summary>
/// Status of an Ipp print job.
/// </summary>
/// <remarks>
/// <ul>
/// <li>1: Pending: The job is waiting to be printed.</li>
/// <li>2: Held: The job is held for printing.</li>
/// <li>3: Processing: The job is currently printing.</li>
/// <li>4: Stopped: The job has been stopped due to a filter or backend error.</li>
/// <li>5: Cancelled: The job has been canceled by a user.</li>
/// <li>6: Aborted: The job has been aborted by the system, usually because the spool file could not be read.</li>
/// <li>7: Completed: The job has completed successfully.</li>
/// </ul>
/// </remarks>
public enum PrintJobStatus : uint
{
    /// <summary>
    /// The numbers follow the IPP job-state values, so they must stay fixed; reordering or
    /// renumbering would break parsing of printer replies.
    /// </summary>
    Pending = 1,
    Held = 2,
    Processing = 3,
    Stopped = 4,
    Cancelled = 5,
    Aborted = 6,
    Completed = 7
}
