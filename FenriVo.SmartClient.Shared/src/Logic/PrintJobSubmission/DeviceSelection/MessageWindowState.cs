namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public enum MessageWindowState
{
    /// <summary>
    ///     Offers the go to the device selection with the Button "Convert to Secure Print".
    ///     This error may occur if there is no reachable zero trust printer in the universal output queue.
    /// </summary>
    ConvertToSecurePrintJob = 0,

    /// <summary>
    ///     Offers the go to the device selection with the Button "Select a printer".
    ///     This error occurs if the currently selected printer has no storage for the job
    ///     and no storage NG printers are available.
    /// </summary>
    SelectedPrinterCannotHoldDocument,

    /// <summary>
    /// Shown when the zero trust server cannot be contacted.
    /// </summary>
    ZeroTrustServerNotReachable,

    /// <summary>
    /// Shown in emergency mode when the local printer is unreachable.
    /// </summary>
    EmergencyPrinterUnreachable,

    /// <summary>
    ///     The job analysis has failed for a reason which will NOT be resolved by reposting the print job on the client.
    ///     The job can only be resubmitted by the re-download and re-enter of the job by the app.
    /// </summary>
    UnableToProcessPrintJob,

    /// <summary>
    /// The secure print job was not sent yet and is delayed.
    /// </summary>
    SecurePrintJobDelayed,

    /// <summary>
    /// The chosen location could not be set.
    /// </summary>
    UnableToApplyLocation,

    /// <summary>
    ///     The covered errors are emergency mode server not reachable, analysis failed and UOQ print could not be sent to
    ///     zero trust server (because update was not applicable)
    /// </summary>
    ErrorDuringTransfer,

    /// <summary>
    /// Final outcome states shown after submission.
    /// </summary>
    SubmissionComplete,
    UserNotLicensed,
    PrintJobTooLarge,
    SubmissionFailed
}
