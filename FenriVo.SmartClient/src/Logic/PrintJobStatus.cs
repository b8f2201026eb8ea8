namespace FenriVo.SmartClient.Logic
{
    /// <summary>
    /// Specifies various printJobstatus states
    /// </summary>
    public enum PrintJobStatus : uint
    {
        /// <summary>IPP job is pending</summary>
        Pending = 1,

        /// <summary>IPP job is held</summary>
        Held = 2,

        /// <summary>IPP job is processing</summary>
        Processing = 3,

        /// <summary>IPP job is stopped</summary>
        Stopped = 4,

        /// <summary>IPP job is cancelled</summary>
        Cancelled = 5,

        /// <summary>IPP job is aborted</summary>
        Aborted = 6,

        /// <summary>IPP job is completed</summary>
        Completed = 7,
    }
}
