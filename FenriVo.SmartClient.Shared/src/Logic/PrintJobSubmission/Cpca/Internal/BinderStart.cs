namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents a CPCA packet that signifies the start of a binder.
/// This operation code initializes the binder setup in a CPCA job.
///<para>
/// Wiki: BinderStart
/// </para>
/// </summary>
#nullable disable
internal sealed class BinderStart : Packet
{
    /// <summary>
    /// Gets the operation code for the start of a binder.
    /// </summary>
    protected override OperationCode OperationCode => new(20);

    /// <summary>
    /// Gets the parameter for the binder start operation, a four byte zero value.
    /// </summary>
    protected override byte[] Parameter => CpcaByteHelper.ConvertToFourBytes(0);
}
