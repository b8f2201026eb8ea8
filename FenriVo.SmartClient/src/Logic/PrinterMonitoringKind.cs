namespace FenriVo.SmartClient.Logic
{
    /// <summary>
    /// Identifies the secure print or generic printer monitoring kind we provide.
    /// </summary>
    public enum PrinterMonitoringKind
    {
        /// <summary>
        /// Query pipe. - The printer monitoring will be done with a Microsoft print monitor and the native print queue will be used to submit jobs to UniFLOW Online.
        /// </summary>
        SecurePrint,

        /// <summary>
        /// Direct pipe - The printer monitoring will be done with a native port monitor, SMARTClient IPP print queues will be used to submit jobs to UniFLOW Online to maintain job related state and options (e.g. number of copies) in the cloud.
        /// </summary>
        AccountingOnly,

        /// <summary>
        /// No printer monitoring - a plain printer queue is used, jobs are rendered using the behaviour from the printer driver and that output is sent to the printer without any interaction with UniFLOW Online whatsoever.
        /// </summary>
        NoMonitoring,
    }
}
