/*
 * Declares a tag that exposes one raw byte value.
 */
namespace FenriVo.Ipp.Codec.Attributes
{
    public interface IReadOnlyAttributeTag
    {
        byte Value { get; }
    }
}
