namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents a CPCA packet that signifies the end of a document.
/// This operation code specifically handles the conclusion of a document in a CPCA job.
///<para>
/// Wiki: DocumentEnd
/// </para>
/// </summary>
#nullable disable
internal sealed class DocumentEnd : Packet
{
    /// <summary>
    /// Gets the operation code for the end of a document.
    /// </summary>
    protected override OperationCode OperationCode => new(25);

    /// <summary>
    /// Gets the parameter for the document end operation.
    /// This operation has no associated parameters.
    /// </summary>
    protected override byte[] Parameter => Array.Empty<byte>();
}
