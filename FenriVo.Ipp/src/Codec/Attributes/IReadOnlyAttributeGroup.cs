/*
 * Declares a tagged group that enumerates read-only attributes, in whatever order the
 * implementation yields them.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes
{
    public interface IReadOnlyAttributeGroup : IEnumerable<IReadOnlyAttribute>
    {
        AttributeGroupTag Tag { get; }
    }
}
