/*
 * Supplies the BinderEnd operation code and an empty parameter array to the Packet base type.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Cpca
{
    using FenriVo.SmartClient.Data.Abstraction.Cpca;

    internal sealed class BinderEnd : Packet
    {
        protected override OperationCode OperationCode => new OperationCode((byte)DefinedOperationCode.BinderEnd);

        protected override byte[] Parameter => new byte[0];
    }
}
