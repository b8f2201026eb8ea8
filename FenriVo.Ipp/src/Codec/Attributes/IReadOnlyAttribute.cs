/*
 * Declares a named attribute that exposes its plain values through the inherited Values and its
 * collection values separately.
 */
using FenriVo.Ipp.Codec.Attributes.Values;
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes
{
    public interface IReadOnlyAttribute : IReadOnlyValueCollection
    {
        AttributeName Name { get; }

        IReadOnlyCollection<CollectionValue> Collections { get; }
    }
}
