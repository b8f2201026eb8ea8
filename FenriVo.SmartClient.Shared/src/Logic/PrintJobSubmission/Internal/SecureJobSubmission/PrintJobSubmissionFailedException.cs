/*
 * Exception for a failed print job submission. The two shorter constructors chain to the full one,
 * which substitutes default text for a null message.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;

public class PrintJobSubmissionFailedException : Exception
{
    public PrintJobSubmissionFailedException() : this(null, null)
    {
    }

    public PrintJobSubmissionFailedException(string message) : this(message, null)
    {
    }

    public PrintJobSubmissionFailedException(string message, Exception innerException) : base(
        message ?? "The print job submission failed.", innerException)
    {
    }
}
