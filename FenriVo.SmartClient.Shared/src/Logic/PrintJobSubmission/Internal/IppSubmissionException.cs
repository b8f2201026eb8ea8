/*
 * Base exception for failures while submitting a print job over IPP. Every constructor funnels
 * into the two-argument one, which supplies a default message when given null.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class IppSubmissionException : WorkflowException
{
    public IppSubmissionException()
        : this(null, null)
    {
    }

    public IppSubmissionException(string message)
        : this(message, null)
    {
    }

    public IppSubmissionException(string message, Exception innerException)
        : base(message ?? "An error occurred during print job submission to a printer via IPP.", innerException)
    {
    }
}
