/*
 * Writes an IppRequest or IppResponse to a stream in the order the decoder reads it: version,
 * operation id or status code, request id, attribute groups closed by an end-of-attributes tag,
 * then the raw document bytes when a document is present. Each attribute value goes out as its own
 * tag, name length, name, value length and value entry, and later values of the same attribute are
 * marked by a zero name length. Writes go straight to the stream with no flush here, and the
 * stream is never disposed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Extensions;

namespace FenriVo.Ipp.Codec.Codec
{
    /// <summary>
    /// An IPP encoder.
    /// </summary>
    public sealed class IppEncoder
    {


        /// <summary>
        /// Owned by the caller; each encode call appends after whatever was already written.
        /// </summary>
        private readonly Stream stream;


        /// <summary>
        /// Initializes a new <see cref="IppEncoder"/> instance.
        /// </summary>
        /// <param name="stream">A writable stream to pass encoded data to.</param>
        /// <exception cref="ArgumentException"><paramref name="stream"/> cannot write data.</exception>
        public IppEncoder(Stream stream)
        {
            #region

            if (!stream.CanWrite)
            {
                throw new ArgumentException("must be writable", nameof(stream));
            }

            #endregion

            this.stream = stream;
        }


        /// <summary>
        /// Encodes an IPP request.
        /// </summary>
        /// <param name="request">The request to encode.</param>
        public async Task EncodeRequestAsync(IppRequest request)
        {
            // The header fields are written back to back in the fixed order the decoder reads
            // them, so reordering these calls breaks decoding.
            await WriteVersionNumberAsync(request.VersionNumber);
            await WriteOperationIdAsync(request.OperationId);
            await WriteRequestIdAsync(request.RequestId);
            // The end-of-attributes tag written inside this call is what tells a decoder where the
            // document bytes begin.
            await WriteAttributeGroupsAsync(request.AttributeGroups);
            await WriteDocumentAsync(request.Document);
        }

        /// <summary>
        /// Encodes an IPP response.
        /// </summary>
        /// <param name="response">The response to encode.</param>
        public async Task EncodeResponseAsync(IppResponse response)
        {
            await WriteVersionNumberAsync(response.VersionNumber);
            await WriteStatusCodeAsync(response.StatusCode);
            await WriteRequestIdAsync(response.RequestId);
            await WriteAttributeGroupsAsync(response.AttributeGroups);
            await WriteDocumentAsync(response.Document);
        }


        private async Task WriteVersionNumberAsync(VersionNumber versionNumber)
        {
            await WriteSByteAsync(versionNumber.Major);
            await WriteSByteAsync(versionNumber.Minor);
        }

        private async Task WriteOperationIdAsync(OperationId requestOperationId)
        {
            await WriteInt16Async(requestOperationId.Value);
        }

        private async Task WriteStatusCodeAsync(StatusCode statusCode)
        {
            await WriteInt16Async(statusCode.Value);
        }

        private async Task WriteRequestIdAsync(RequestId requestId)
        {
            await WriteInt32Async(requestId.Value);
        }

        private async Task WriteAttributeGroupsAsync(IReadOnlyCollection<IReadOnlyAttributeGroup> attributeGroups)
        {
            foreach (var attributeGroup in attributeGroups)
            {
                // No group length is written, so the next group tag or the end tag is the only
                // thing that closes a group.
                await WriteAttributeTagAsync(attributeGroup.Tag);
                await WriteAttributesAsync(attributeGroup);
            }

            // Written even when there are no groups, so an empty list encodes as this single tag.
            await WriteAttributeTagAsync(AttributeGroupTag.EndOfAttributes);
        }

        private async Task WriteAttributesAsync(IReadOnlyAttributeGroup attributeGroup)
        {
            foreach (var attribute in attributeGroup)
            {
                // The first value of each attribute carries the name and later values carry a zero
                // name length. For values a, b, c the stream holds tag, name, a, then tag, 0, b,
                // then tag, 0, c. An attribute with no values writes nothing, not even its name.
                bool isFirst = true;
                foreach (var attributeValue in attribute.Values)
                {
                    // The tag is taken from each value rather than from the attribute, so values
                    // of one attribute can carry different tags.
                    await WriteAttributeTagAsync(attributeValue.Tag);

                    if (isFirst)
                    {
                        await WriteAttributeNameAsync(attribute.Name);
                        isFirst = false;
                    }
                    else
                    {
                        await WriteInt16Async(0);  // Write a 0 name length to mark an additional value of the same attribute.
                    }

                    await WriteAttributeValueAsync(attributeValue);
                }
            }
        }

        private async Task WriteAttributeTagAsync(IReadOnlyAttributeTag attributeTag)
        {
            await WriteByteAsync(attributeTag.Value);
        }

        private async Task WriteAttributeNameAsync(AttributeName attributeName)
        {
            // The prefix is AttributeName.Length, while the bytes come from the ASCII encoding of
            // Value; the two counts must agree or the decoder falls out of step.
            await WriteInt16Async(attributeName.Length);
            await WriteStringAsync(attributeName.Value);
        }

        private async Task WriteAttributeValueAsync(AttributeValue attributeValue)
        {
            // Uses the same length-prefix layout as names, followed by the Data bytes unchanged.
            await WriteInt16Async(attributeValue.Length);
            await stream.WriteAsync(attributeValue.Data);
        }


        private async Task WriteDocumentAsync(Document document)
        {
            // A null document writes nothing, so the decoder finds the stream ending after the
            // end-of-attributes tag and returns no document.
            if (document == null)
            {
                return;
            }

            // The file is opened only for the copy and closed right after it.
            using (var data = document.File.OpenRead())
            {
                await data.CopyToAsync(stream);
            }
        }


        private async Task WriteByteAsync(byte value)
        {
            await stream.WriteAsync(new[] { value });
        }

        private async Task WriteSByteAsync(sbyte value)
        {
            await WriteByteAsync((byte)value);
        }

        private async Task WriteInt16Async(short value)
        {
            await stream.WriteAsync(Conversion.ToMemory(value));
        }

        private async Task WriteInt32Async(int value)
        {
            await stream.WriteAsync(Conversion.ToMemory(value));
        }

        private async Task WriteStringAsync(string value)
        {
            await stream.WriteAsync(Conversion.ToMemory(value, Encoding.ASCII));
        }


    }
}
