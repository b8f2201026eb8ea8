/*
 * Turns a raw tag byte into a tag object: below 0x10, e.g. 0x01, gives a group tag; 0x10 and up, a
 * value tag. ToString prints two hex digits, such as 0x4A.
 */
namespace FenriVo.Ipp.Codec.Attributes
{
    public static class AttributeTag
    {
        public static IReadOnlyAttributeTag Create(byte value)
        {
            if (value < 0x10)
            {
                return new AttributeGroupTag(value);
            }

            return new AttributeValueTag(value);
        }
    }

    public class AttributeTag<TTag> : StrongEquatableType<byte>, IReadOnlyAttributeTag
        where TTag : AttributeTag<TTag>
    {
        protected AttributeTag(byte value) : base(value)
        {
        }

        public override string ToString()
        {
            return $"0x{Value:X2}";
        }
    }
}
