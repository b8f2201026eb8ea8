/*
 * Encodes a print medium as 13 bytes: a 4-byte id of type, color and size id, an 8-byte width and
 * height, then one orientation byte. Subclasses only choose which orientation values are allowed.
 */
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;
#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
internal abstract class MediumBase(MediumBase.MediumId mediumId, MediumBase.Size size, byte orientation)
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    /// <summary>
    /// Built fresh on each read from the two nested values and the orientation byte passed by the
    /// subclass.
    /// </summary>
    public byte[] Value => new[]
        {
            mediumId.Value, // paper type
            size.Value, // size,
            orientation.ConvertToOneByte() // orientation
        }
        .ToFlatArray();

    public class MediumId(byte typeId, byte color, ushort sizeId)
    {
        public byte[] Value => new[] // 4 bytes
        {
            typeId.ConvertToOneByte(), // Type
            color.ConvertToOneByte(), // Color
            sizeId.ConvertToTwoBytes() // Size
        }.ToFlatArray();
    }

    public class Size(uint width, uint height)
    {
        public byte[] Value => new[] // 8 bytes
        {
            width.ConvertToFourBytes(), // Width
            height.ConvertToFourBytes() // Height
        }.ToFlatArray();
    }
}
