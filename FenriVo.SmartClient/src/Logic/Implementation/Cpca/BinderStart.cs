/*
 * Supplies the BinderStart operation code and a four-byte zero parameter, { 0, 0, 0, 0 }, to the
 * Packet base type.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Cpca
{
    using FenriVo.SmartClient.Data.Abstraction.Cpca;

    internal sealed class BinderStart : Packet
    {
        protected override OperationCode OperationCode => new OperationCode((byte)DefinedOperationCode.BinderStart);

        protected override byte[] Parameter => CpcaByteHelper.ConvertToFourBytes(0);
    }
}
