/*
 * Packet that announces a block of raw data: operation 26 with a one-byte raw-data mode parameter.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
internal sealed class Send(ushort payloadSize, bool isLastSend) : Packet
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    private const byte Continue = 0x02;
    private const byte DoNotContinue = 0x00;
    private const byte SendModeRawData = 0x01;

    /// <summary>
    /// Continue on every block but the last, which sends DoNotContinue.
    /// </summary>
    protected override byte[] Flags => (isLastSend ? DoNotContinue : Continue).ConvertToOneByte();

    protected override OperationCode OperationCode => new(26);

    // The parameter length must be test data and additional payload data length.
    protected override ParameterLength ParameterLength => new((ushort)(Parameter.Length + payloadSize));

    protected override byte[] Parameter => SendModeRawData.ConvertToOneByte();
}
