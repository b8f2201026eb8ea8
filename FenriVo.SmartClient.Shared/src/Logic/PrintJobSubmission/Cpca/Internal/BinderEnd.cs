namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents a CPCA packet that signifies the end of a binder.
/// This operation code finalizes the binder setup in a CPCA job.
///<para>
/// Wiki: BinderEnd
/// </para>
/// </summary>
#nullable disable
internal sealed class BinderEnd : Packet
{
    /// <summary>
    /// Gets the operation code for the end of a binder.
    /// </summary>
    protected override OperationCode OperationCode => new(22);

    /// <summary>
    /// Gets the parameter for the binder end operation.
    /// This operation has no associated parameters.
    /// </summary>
    protected override byte[] Parameter => Array.Empty<byte>();
}
