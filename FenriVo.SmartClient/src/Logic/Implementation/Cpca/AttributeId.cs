/*
 * Stores an attribute number in its two-byte big-endian form, computed once in the constructor;
 * for example, 0x0102 becomes { 0x01, 0x02 }.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Cpca
{
    using FenriVo.SmartClient.Data.Abstraction.Cpca;

    internal sealed class AttributeId
    {
        public AttributeId(ushort id)
        {
            Value = CpcaByteHelper.ConvertToTwoBytes(id);
        }

        public byte[] Value { get; }
    }
}
