/*
 * Exception for errors while submitting to the secure print queue. All constructors reach the
 * three-argument one, which replaces a null message with default text.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class SecurePrintJobSubmissionException : Exception
{
    public SecurePrintJobSubmissionException() : this(null, null)
    {
    }

    public SecurePrintJobSubmissionException(string message) : this(message, null)
    {
    }

    public SecurePrintJobSubmissionException(string message, Exception innerException) : base(
        message ??
        "An error occurred during print job submission to the secure print queue.",
        innerException)
    {
    }
}
