/*
 * Holds a packet's declared parameter length as two bytes, converted once at construction.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
internal sealed class ParameterLength(ushort value)
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    public byte[] Value { get; } = CpcaByteHelper.ConvertToTwoBytes(value);
}
