namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents a CPCA packet that signifies the start of a document.
/// This operation code initializes a document within a CPCA job.
///<para>
/// Wiki: DocumentStart
/// </para>
/// </summary>
#nullable disable
internal sealed class DocumentStart : Packet
{
    /// <summary>
    /// Gets the operation code for the start of a document.
    /// </summary>
    protected override OperationCode OperationCode => new(23);

    /// <summary>
    /// Gets the parameter for the document start operation, a four byte zero value.
    /// </summary>
    protected override byte[] Parameter => CpcaByteHelper.ConvertToFourBytes(0);
}
