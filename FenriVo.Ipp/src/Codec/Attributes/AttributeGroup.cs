/*
 * Collects attributes under a single group tag and keeps them in the order they were added. Groups
 * are built directly or through static factories that pass a fixed tag to Create. Callers read the
 * attributes back by enumeration or take the newest one with TryGetLast.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace FenriVo.Ipp.Codec.Attributes
{
    public sealed class AttributeGroup : IReadOnlyAttributeGroup
    {
        /// <summary>
        /// Keeps insertion order; Add does not reject duplicates or nulls.
        /// </summary>
        private readonly List<Attribute> attributes = new List<Attribute>();

        public AttributeGroup(AttributeGroupTag tag)
        {
            Tag = tag;
        }

        public AttributeGroupTag Tag { get; }

        /// <summary>
        /// Adds the attributes in argument order, so calling with no attributes gives an empty
        /// group.
        /// </summary>
        public static AttributeGroup Create(AttributeGroupTag tag, params Attribute[] attributes)
        {
            var group = new AttributeGroup(tag);
            foreach (var attribute in attributes)
            {
                group.Add(attribute);
            }
            return group;
        }

        public static AttributeGroup Operation(params Attribute[] attributes)
            => Create(AttributeGroupTag.OperationAttributes, attributes);

        public static AttributeGroup Job(params Attribute[] attributes)
            => Create(AttributeGroupTag.JobAttributes, attributes);

        public static AttributeGroup Unsupported(params Attribute[] attributes)
            => Create(AttributeGroupTag.UnsupportedAttributes, attributes);

        public static AttributeGroup Printer(params Attribute[] attributes)
            => Create(AttributeGroupTag.PrinterAttributes, attributes);

        public static AttributeGroup Document(params Attribute[] attributes)
            => Create(AttributeGroupTag.DocumentAttributes, attributes);

        public void Add(Attribute attribute)
        {
            attributes.Add(attribute);
        }

        /// <summary>
        /// Returns null instead of throwing when the group is empty, so callers must check the
        /// result.
        /// </summary>
        public Attribute TryGetLast()
        {
            return attributes.Count > 0 ? attributes[attributes.Count - 1] : null;
        }

        /// <summary>
        /// Changing the group while this enumeration runs makes the list enumerator throw.
        /// </summary>
        public IEnumerator<IReadOnlyAttribute> GetEnumerator()
            => attributes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Writes a header line naming the tag, then one arrow-prefixed line per attribute.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine($"Attribute Group: {Tag}");
            foreach (var attribute in attributes)
            {
                builder.AppendLine($"+--> {attribute}");
            }
            return builder.ToString();
        }
    }
}
