/*
 * Extension helpers that read typed values from an attribute, either from its own values or from
 * entries nested in its collections.
 */
using System.Collections.Generic;
using System.Linq;
using FenriVo.Ipp.Codec.Attributes.Values;

namespace FenriVo.Ipp.Codec.Attributes
{
    public static class AttributeExtensions
    {
        public static IReadOnlyCollection<TAttributeValue> GetValues<TAttributeValue>(this IReadOnlyAttribute attribute) where TAttributeValue: AttributeValue
        {
            // Values of other types are skipped, and ToList returns a new list, so an empty result
            // means none matched.
            return attribute.Values.OfType<TAttributeValue>().ToList();
        }

        public static TAttributeValue FindCollectionValue<TAttributeValue>(this IReadOnlyAttribute attribute, AttributeName name) where TAttributeValue : AttributeValue
        {
            // Collections are searched in order and the first entry with that name wins; a missing
            // name or a value of another type yields null.
            return attribute.Collections.SelectMany(collection => collection.Entries).FirstOrDefault(entry => entry.Name == name)?.Value as TAttributeValue;
        }
    }
}
