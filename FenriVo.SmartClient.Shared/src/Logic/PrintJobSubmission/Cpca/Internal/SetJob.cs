/*
 * Packet that sets one job attribute, operation 18, built only through its two factories: one sets
 * attribute 2302 to the byte 2, the other sets attribute 2006 to a four-byte length. Each wraps
 * its attribute without a size field.
 */
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
internal sealed class SetJob : Packet
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    private SetJob(byte[] data) => Parameter = data;

    protected override OperationCode OperationCode => new(18);

    protected override byte[] Parameter { get; }

    public static SetJob StartEndImpressionMode()
    {
        var attribute = new AttributeWithoutSize(new AttributeId(2302), new AttributeData(CpcaByteHelper.ConvertToOneByte(2)));

        return new SetJob(attribute.Value);
    }

    public static SetJob Octets(uint length)
    {
        var attribute = new AttributeWithoutSize(new AttributeId(2006), new AttributeData(length.ConvertToFourBytes()));
        
        return new SetJob(attribute.Value);
    }
}
