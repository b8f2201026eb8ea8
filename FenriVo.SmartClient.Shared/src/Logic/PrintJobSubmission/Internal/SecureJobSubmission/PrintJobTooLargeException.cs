/*
 * Exception for a print job judged too large. The shorter constructors pass null onward, and a
 * null message falls back to default text.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;

public class PrintJobTooLargeException : Exception
{
    public PrintJobTooLargeException() : this(null, null)
    {
    }

    public PrintJobTooLargeException(string message) : this(message, null)
    {
    }

    public PrintJobTooLargeException(string message, Exception innerException) : base(
        message ?? "The print job is too large.", innerException)
    {
    }
}
