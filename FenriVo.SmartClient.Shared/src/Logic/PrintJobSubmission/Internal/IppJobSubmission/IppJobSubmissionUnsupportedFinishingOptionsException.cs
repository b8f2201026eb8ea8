namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.IppJobSubmission;

/// <summary>
/// For unsupported finishing options.
/// </summary>
public class IppJobSubmissionUnsupportedFinishingOptionsException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="IppJobSubmissionUnsupportedFinishingOptionsException"/> class.
    /// </summary>
    public IppJobSubmissionUnsupportedFinishingOptionsException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IppJobSubmissionUnsupportedFinishingOptionsException"/> class.
    /// </summary>
    public IppJobSubmissionUnsupportedFinishingOptionsException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IppJobSubmissionUnsupportedFinishingOptionsException"/> class.
    /// </summary>
    public IppJobSubmissionUnsupportedFinishingOptionsException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
