/*
 * Base exception for workflow failures. The zero-trust exceptions derive from it, so catching it
 * also catches them. Null messages get default text.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

public class WorkflowException : Exception
{
    public WorkflowException() : this(null, null)
    {
    }

    public WorkflowException(string message) : this(message, null)
    {
    }

    public WorkflowException(string message, Exception innerException) : base(
        message ?? "An exception occurred during execution of the print job submission workflow.", innerException)
    {
    }
}
