/*
 * Lets a collection be written with collection-initializer syntax. Implementing IEnumerable
 * enables the initializer, each Add pushes a member name and then its value into one
 * CollectionValue, and the implicit conversion appends the end marker.
 */
using System.Collections;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class CollectionValueBuilder
        : IEnumerable
    {
        /// <summary>
        /// Converting ends the wrapped collection, so converting the same builder a second time
        /// throws because the collection is already ended.
        /// </summary>
        public static implicit operator CollectionValue(CollectionValueBuilder builder)
        {
            return builder.collectionValue
                .Add(new EndCollectionValue());
        }

        public CollectionValueBuilder Add(CollectionEntry collectionEntry)
        {
            return Add(collectionEntry.Name, collectionEntry.Value);
        }

        public CollectionValueBuilder Add(AttributeName name, AttributeValue value)
        {
            collectionValue
                .Add(new MemberAttributeNameValue(name))
                .Add(value);
            return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerating before conversion throws, since Entries requires the end marker.
            return collectionValue.Entries.GetEnumerator();
        }

        private readonly CollectionValue collectionValue = new CollectionValue();
    }
}
