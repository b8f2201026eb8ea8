namespace FenriVo.SmartClient.Logic
{
    /// <summary>
    /// Specifies various jobOperations that can be applied to a print job
    /// </summary>
    public enum PrintJobOperation
    {
        /// <summary>Cancel the job</summary>
        Cancel,

        /// <summary>Hold the job</summary>
        Hold,

        /// <summary>Release the job</summary>
        Release,
    }
}
