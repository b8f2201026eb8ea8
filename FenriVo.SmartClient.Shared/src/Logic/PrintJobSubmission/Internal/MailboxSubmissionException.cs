/*
 * Base exception for failures while submitting a print job to a printer's mailbox. The
 * constructors chain to the two-argument one, which replaces a null message with a default.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class MailboxSubmissionException : WorkflowException
{
    public MailboxSubmissionException()
        : this(null, null)
    {
    }

    public MailboxSubmissionException(string message)
        : this(message, null)
    {
    }

    public MailboxSubmissionException(string message, Exception innerException)
        : base(message ?? "An error occurred during print job submission to a printer's mailbox.", innerException)
    {
    }
}
