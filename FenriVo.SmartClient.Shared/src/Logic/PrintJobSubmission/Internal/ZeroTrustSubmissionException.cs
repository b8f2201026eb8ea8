/*
 * Middle exception for zero-trust submission errors, between WorkflowException and the specific
 * blob-upload and printer-locked exceptions. A null message falls back to default text.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class ZeroTrustSubmissionException : WorkflowException
{
    public ZeroTrustSubmissionException() : this(null, null)
    {
    }

    public ZeroTrustSubmissionException(string message) : this(message, null)
    {
    }

    public ZeroTrustSubmissionException(string message, Exception innerException) : base(
        message ??
        "An error occurred during print job submission to a printer via the Zero-Trust mechanism.",
        innerException)
    {
    }
}
