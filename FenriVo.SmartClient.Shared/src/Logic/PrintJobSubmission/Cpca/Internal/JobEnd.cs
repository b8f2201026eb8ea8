/*
 * Packet that ends a CPCA job: operation code 19 with a one-byte zero parameter, framed by the
 * shared packet header.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
internal sealed class JobEnd :
    Packet
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    protected override OperationCode OperationCode => new(19);

    protected override byte[] Parameter => CpcaByteHelper.ConvertToOneByte(0);
}
