/*
 * Exception for a failed blob upload during zero-trust submission. It derives from
 * ZeroTrustSubmissionException and WorkflowException, so handlers for either also catch it.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class ZeroTrustBlobUploadFailedException : ZeroTrustSubmissionException
{
    public ZeroTrustBlobUploadFailedException() : this(null, null)
    {
    }

    public ZeroTrustBlobUploadFailedException(string message) : this(message, null)
    {
    }

    public ZeroTrustBlobUploadFailedException(string message, Exception innerException) : base(
        message ?? "The blob upload to Azure Blob Storage failed.", innerException)
    {
    }
}
