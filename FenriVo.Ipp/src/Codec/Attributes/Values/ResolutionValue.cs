/*
 * Holds a resolution value, converting a Resolution to bytes and back through Conversion. The data
 * constructor is the single place Value is set.
 */
using System.Collections.ObjectModel;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class ResolutionValue
        : AttributeValue
    {
        public ResolutionValue(Resolution value)
            : this(Conversion.ToMemory(value))
        {
        }

        public ResolutionValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Resolution, data)
        {
            Value = Conversion.ToResolution(data);
        }

        public Resolution Value { get; }

        public override string ToString()
        {
            // Display text comes from Resolution's own ToString.
            return string.Format("[{0}] {1}", Tag, Value);
        }
    }
}
