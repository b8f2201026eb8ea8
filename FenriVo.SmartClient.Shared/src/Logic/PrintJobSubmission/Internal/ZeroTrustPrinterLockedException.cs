/*
 * Exception for a locked printer during zero-trust submission. It derives from
 * ZeroTrustSubmissionException, and a null message yields default text.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class ZeroTrustPrinterLockedException : ZeroTrustSubmissionException
{
    public ZeroTrustPrinterLockedException() : this(null, null)
    {
    }

    public ZeroTrustPrinterLockedException(string message) : this(message, null)
    {
    }

    public ZeroTrustPrinterLockedException(string message, Exception innerException) : base(
        message ?? "The selected printer is locked.", innerException)
    {
    }
}
