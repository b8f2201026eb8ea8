/*
 * Declares a read-only view of attribute values, which IReadOnlyAttribute extends.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public interface IReadOnlyValueCollection
    {
        IReadOnlyCollection<AttributeValue> Values { get; }
    }
}
