namespace FenriVo.SmartClient.Logic
{
    /// <summary>
    /// Identifies the printing mode to use for GDI or XPS files.
    /// </summary>
    public enum PrintJobHandlingMode
    {
        /// <summary>
        /// Completely handle print data using the cloud.
        /// </summary>
        CompletelyInCloud,

        /// <summary>
        /// Completely handle print data using the peer.
        /// </summary>
        CompletelyLocally,

        /// <summary>
        /// Only provide information to cloud and handle print data actually using the peer.
        /// </summary>
        JobInfoInCloud,
    }
}
