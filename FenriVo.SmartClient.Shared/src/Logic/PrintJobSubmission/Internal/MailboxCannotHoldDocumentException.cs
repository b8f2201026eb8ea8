/*
 * Mailbox submission failure for a document that the printer's mailbox cannot hold for secure
 * release. A null message falls back to that default text through the two-argument constructor.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class MailboxCannotHoldDocumentException : MailboxSubmissionException
{
    public MailboxCannotHoldDocumentException()
        : this(null, null)
    {
    }

    public MailboxCannotHoldDocumentException(string message)
        : this(message, null)
    {
    }

    public MailboxCannotHoldDocumentException(string message, Exception innerException)
        : base(message ?? "The printer's mailbox cannot hold the document for secure release.", innerException)
    {
    }
}
