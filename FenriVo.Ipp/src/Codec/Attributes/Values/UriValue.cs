/*
 * Holds a URI, storing its AbsoluteUri as ASCII bytes and parsing Value back into a Uri from the
 * payload.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class UriValue
        : AttributeValue
    {
        /// <summary>
        /// AbsoluteUri throws InvalidOperationException for a relative Uri, so only absolute URIs
        /// can be encoded.
        /// </summary>
        public UriValue(Uri value)
            : this(Conversion.ToMemory(value.AbsoluteUri, Encoding.ASCII))
        {
        }

        public UriValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Uri, data)
        {
            // new Uri(string) throws UriFormatException for text that is not a valid absolute URI,
            // so malformed payloads fail at construction.
            Value = new Uri(Conversion.ToString(data, Encoding.ASCII));
        }

        public Uri Value { get; }

        public override string ToString()
        {
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
