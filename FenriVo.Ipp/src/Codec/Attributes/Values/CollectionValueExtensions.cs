/*
 * Returns the value of the first entry with the given name, cast to the requested type, or null if
 * it is absent or of another type; Entries requires an ended collection.
 */
using System.Linq;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public static class CollectionValueExtensions
    {
        public static TAttributeValue Find<TAttributeValue>(this CollectionValue collection, AttributeName name)
            where TAttributeValue : AttributeValue
        {
            return collection.Entries
                .FirstOrDefault(entry => entry.Name == name)
                ?.Value as TAttributeValue;
        }
    }
}
