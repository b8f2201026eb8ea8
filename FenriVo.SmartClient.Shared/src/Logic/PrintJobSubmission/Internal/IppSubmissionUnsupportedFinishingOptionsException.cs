/*
 * IPP submission failure for finishing options the printer does not support. The shorter
 * constructors pass null along, so the default text applies. Handlers that catch
 * IppSubmissionException also catch this one.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class IppSubmissionUnsupportedFinishingOptionsException : IppSubmissionException
{
    public IppSubmissionUnsupportedFinishingOptionsException()
        : this(null, null)
    {
    }

    public IppSubmissionUnsupportedFinishingOptionsException(string message)
        : this(message, null)
    {
    }

    public IppSubmissionUnsupportedFinishingOptionsException(string message, Exception innerException)
        : base(message ?? "The printer does not support the selected finishing options.", innerException)
    {
    }
}
