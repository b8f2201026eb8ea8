/*
 * Builds the document-level packets of a job. It follows the same pattern as the binder packets:
 * each static factory encodes one attribute without a size prefix and stores those bytes as the
 * fixed parameter, and the operation code comes from the override. Color and BindingEdge vary with
 * their argument. The other factories always produce the same bytes.
 */
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
/// <summary>
/// Document-level settings, one attribute per packet, all with operation 24.
/// </summary>
internal sealed class SetDocument : Packet
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    private SetDocument(byte[] parameter) => Parameter = parameter;

    protected override OperationCode OperationCode => new(24);

    protected override byte[] Parameter { get; }

    public static SetDocument FormatPdf()
    {
        // A new one-byte array is zero, so encoding and compression are both 0 and the value is
        // three bytes: 128, 0, 0.
        var encoding = new byte[1];
        var compression = new byte[1]{ 0x00 };
        var value = new[]
            {
                CpcaByteHelper.ConvertToOneByte(128),
                encoding,
                compression
            }
            .ToFlatArray();

        var attribute = new AttributeWithoutSize(new AttributeId(46), new AttributeData(value));

        return new SetDocument(attribute.Value);
    }

    public static SetDocument Color(bool forceMonochrome)
    {
        // Monochrome is encoded as 2 and colour as 3.
        byte ValueFromMonochromeSetting(bool monochrome) => monochrome ? (byte)0x02 : (byte)0x03;

        var attribute = new AttributeWithoutSize(new AttributeId(2104),
            new AttributeData(ValueFromMonochromeSetting(forceMonochrome).ConvertToOneByte()));

        return new SetDocument(attribute.Value);
    }

    public static SetDocument MediumDefault()
    {
        // This uses the same medium id and zero size as the binder's MediumCriterionDefault, but
        // with Medium.Orientation.Unknown.
        var medium = new Medium(new MediumBase.MediumId(0xFE, 0xFE, 0xFFFE),
            new MediumBase.Size(0, 0), Medium.Orientation.Unknown);
        var attribute = new AttributeWithoutSize(new AttributeId(2029), new AttributeData(medium.Value));

        return new SetDocument(attribute.Value);
    }

    public static SetDocument Duplex()
    {
        // This always sends the fixed byte 4 and takes no mode. Long or short edge is set
        // separately through BindingEdge.
        var attribute = new AttributeWithoutSize(new AttributeId(2015),
            new AttributeData(CpcaByteHelper.ConvertToOneByte(4)));

        return new SetDocument(attribute.Value);
    }

    /// <summary>
    /// Long-edge binding is encoded as 4 and short-edge as 3. DuplexMode.None throws, so callers
    /// must skip this packet when the job is simplex.
    /// </summary>
    public static SetDocument BindingEdge(DuplexMode duplexMode)
    {
        if (duplexMode == DuplexMode.None)
            throw new ArgumentException($"{nameof(BindingEdge)} must not be called with {duplexMode}");

        // Any mode other than None and LongEdge ends up here as 3, which means ShortEdge in the
        // mapping IppJobExtensions produces.
        var bindingEdgeValue = duplexMode == DuplexMode.LongEdge ? (byte)0x04 : (byte)0x03;
        var attribute = new AttributeWithoutSize(new AttributeId(2016),
            new AttributeData(bindingEdgeValue.ConvertToOneByte()));

        return new SetDocument(attribute.Value);
    }
}
