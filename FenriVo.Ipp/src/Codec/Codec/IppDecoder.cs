/*
 * Reads an IPP message from a stream in a fixed order: the header, then the attribute groups, then
 * the document. The two public decode methods differ only in whether the second header field
 * becomes an operation id or a status code. Every fixed-size field and attribute byte run goes
 * through ReadValueAsync, which either fills the requested length or throws IppDecoderException,
 * so a truncated message yields no partial result. Any bytes left after the end-of-attributes tag
 * are copied into a new file in the document directory. The stream is consumed but never disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Extensions;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

namespace FenriVo.Ipp.Codec.Codec
{
    /// <summary>
    /// An IPP decoder.
    /// </summary>
    public sealed class IppDecoder
    {


        /// <summary>
        /// Read strictly forward, so each decode call continues from wherever the previous one
        /// stopped.
        /// </summary>
        private readonly Stream stream;
        /// <summary>
        /// When null, the bytes that follow the attributes are never read and decoded messages
        /// carry no document.
        /// </summary>
        private readonly DirectoryInfo documentPath;


        /// <summary>
        /// Initializes a new <see cref="IppDecoder"/> instance.
        /// </summary>
        /// <param name="stream">A readable stream containing the encoded IPP data.</param>
        /// <param name="documentPath">A directory to save decoded documents in.  Decoding will fail if the directory does not exist.</param>
        /// <exception cref="ArgumentException"><para><paramref name="stream"/> cannot read data.</para>
        ///  — or —
        /// <para><paramref name="documentPath"/> does not exist.</para></exception>
        public IppDecoder(Stream stream, DirectoryInfo documentPath)
        {
            #region Verify Parameters

            if (!stream.CanRead)
            {
                throw new ArgumentException("must be readable", nameof(stream));
            }
            // A null directory is accepted and turns document extraction off; only a non-null
            // directory that does not exist is rejected.
            if (documentPath != null && !documentPath.Exists)
            {
                throw new ArgumentException("directory must exist", nameof(documentPath));
            }

            #endregion

            this.stream = stream;
            this.documentPath = documentPath;
        }


        /// <summary>
        /// Decodes an IPP request.
        /// </summary>
        /// <exception cref="IppDecoderException">Decoding failed.</exception>
        public async Task<IppRequest> DecodeRequestAsync()
        {
            // The header fields are read back to back with no separators: version (two bytes),
            // operation id (two bytes), request id (four bytes).
            var versionNumber = await ReadVersionNumberAsync();
            var operationId = await ReadOperationIdAsync();
            var requestId = await ReadRequestIdAsync();

            var attributeGroups = await ReadAttributeGroupsAsync();
            // Runs only after the end-of-attributes tag has been consumed, so everything still on
            // the stream is treated as document data.
            var document = await ReadDocumentAsync();

            return new IppRequest(versionNumber, operationId, requestId, attributeGroups, document);
        }

        /// <summary>
        /// Decodes an IPP response.
        /// </summary>
        /// <exception cref="IppDecoderException">Decoding failed.</exception>
        public async Task<IppResponse> DecodeResponseAsync()
        {
            var versionNumber = await ReadVersionNumberAsync();
            // Same layout as a request, except that the two bytes after the version are read as a
            // status code.
            var statusCode = await ReadStatusCodeAsync();
            var requestId = await ReadRequestIdAsync();

            var attributeGroups = await ReadAttributeGroupsAsync();
            var document = await ReadDocumentAsync();

            return new IppResponse(versionNumber, statusCode, requestId, attributeGroups, document);
        }


        private async Task<VersionNumber> ReadVersionNumberAsync()
        {
            // Each version part is one byte read as signed, so a byte above 127 comes back
            // negative.
            sbyte major = await ReadSByteAsync();
            sbyte minor = await ReadSByteAsync();
            return new VersionNumber(major, minor);
        }

        private async Task<OperationId> ReadOperationIdAsync()
        {
            return new OperationId(await ReadInt16Async());
        }

        private async Task<StatusCode> ReadStatusCodeAsync()
        {
            return new StatusCode(await ReadInt16Async());
        }

        private async Task<RequestId> ReadRequestIdAsync()
        {
            return new RequestId(await ReadInt32Async());
        }

        private async Task<List<AttributeGroup>> ReadAttributeGroupsAsync()
        {
            var attributeGroups = new List<AttributeGroup>();

            // Parse attribute groups.
            var tag = await ReadAttributeGroupTagAsync();
            // Only the first tag is read here; each later one comes back from
            // ReadAttributeGroupAsync, which has already consumed the tag that ended the previous
            // group.
            while (tag != AttributeGroupTag.EndOfAttributes)
            {
                var (group, nextTag) = await ReadAttributeGroupAsync(tag);
                if (group != null)
                {
                    attributeGroups.Add(group);
                }
                tag = nextTag;
            }

            return attributeGroups;
        }

        private async Task<(AttributeGroup, AttributeGroupTag)> ReadAttributeGroupAsync(AttributeGroupTag groupTag)
        {
            var attributeGroup = new AttributeGroup(groupTag);

            // Parse attributes.
            IReadOnlyAttributeTag tag = await ReadAttributeTagAsync();
            // Every value tag starts another attribute entry. The first tag that is not a value
            // tag ends the group and is handed back as the next group tag or end-of-attributes.
            while (tag is AttributeValueTag valueTag)
            {
                var name = await ReadAttributeNameAsync();
                var value = await ReadAttributeValueAsync(valueTag);
                // A zero-length name marks an additional value. For example, an entry with name
                // length 0 that follows an attribute holding one value appends to that attribute,
                // which then holds two values.
                if (name != null)
                {
                    // Add a new attribute.
                    attributeGroup.Add(new Attribute(name, value));
                }
                else
                {
                    // Add another value to the preceding attribute.
                    var precedingAttribute = attributeGroup.TryGetLast();
                    // An additional value with no earlier attribute in this group has nothing to
                    // attach to, so the message is rejected.
                    if (precedingAttribute is null)
                    {
                        throw new IppDecoderException();
                    }
                    precedingAttribute.Add(value);
                }

                tag = await ReadAttributeTagAsync();
            }

            // When encountering an end-of-attributes or group tag, return both
            // the attribute group and the current (next) tag.
            return (attributeGroup, (AttributeGroupTag)tag);
        }

        private async Task<AttributeGroupTag> ReadAttributeGroupTagAsync()
        {
            return new AttributeGroupTag(await ReadByteAsync());
        }

        private async Task<IReadOnlyAttributeTag> ReadAttributeTagAsync()
        {
            return AttributeTag.Create(await ReadByteAsync());
        }

        private async Task<AttributeName> ReadAttributeNameAsync()
        {
            var length = await ReadInt16Async();
            // A length of zero returns null, which ReadAttributeGroupAsync treats as the
            // additional-value marker; a negative length reaches ReadValueAsync and throws.
            return (length == 0) ? null : new AttributeName(await ReadStringAsync(length));
        }

        private async Task<AttributeValue> ReadAttributeValueAsync(AttributeValueTag valueTag)
        {
            var length = await ReadInt16Async();
            // A length of zero or below gives an empty byte collection and reads no further bytes;
            // the tag still decides how AttributeValue.Create builds the value.
            var value = (length > 0) ? await ReadValueAsync(length) : new ReadOnlyCollection<byte>(new byte[0]);
            return AttributeValue.Create(valueTag, value);
        }


        private async Task<Document> ReadDocumentAsync()
        {
            if (documentPath == null)
            {
                return null;
            }

            // A single synchronous byte read probes for the end of the stream, so no file is
            // created when nothing follows the attributes.
            int firstValue = stream.ReadByte();
            if (firstValue < 0)
            {
                return null;
            }

            // The name is a new GUID in N format (32 hex digits, no dashes); CreateNew makes the
            // open fail rather than overwrite if that name already exists.
            var fileName = Path.Combine(documentPath.FullName, Guid.NewGuid().ToString("N"));
            var file = new FileInfo(fileName);
            using (var data = file.Open(FileMode.CreateNew))
            {
                // The probe byte has already been taken from the source, so it is written first to
                // keep the document complete.
                await data.WriteAsync(new[] { (byte)firstValue });
                await stream.CopyToAsync(data);
                // The returned Document refers to the file on disk; the write stream is disposed
                // on return, so the file is closed by the time the caller receives it.
                return new Document(file);
            }
        }


        private async Task<byte> ReadByteAsync()
        {
            return (await ReadValueAsync(1))[0];
        }

        private async Task<sbyte> ReadSByteAsync()
        {
            return (sbyte)await ReadByteAsync();
        }

        private async Task<short> ReadInt16Async()
        {
            return Conversion.ToInt16(await ReadValueAsync(2));
        }

        private async Task<int> ReadInt32Async()
        {
            return Conversion.ToInt32(await ReadValueAsync(4));
        }

        private async Task<string> ReadStringAsync(int length)
        {
            return Conversion.ToString(await ReadValueAsync(length), Encoding.ASCII);
        }

        private async Task<ReadOnlyCollection<byte>> ReadValueAsync(int length)
        {
            if (length < 0)
            {
                throw new IppDecoderException();
            }
            var arr = new byte[length];
            int offset = 0;
            // ReadAsync may return fewer bytes than asked for, so reading repeats until the buffer
            // is full. For length 4, reads of 3 and then 1 end with offset 4. A length of 0 skips
            // the loop and returns an empty collection.
            while (offset < arr.Length)
            {
                int read = await stream.ReadAsync(arr, offset, arr.Length - offset);
                // Zero bytes read means the stream ended before the field was complete.
                if (read == 0)
                {
                    throw new IppDecoderException();
                }
                offset += read;
            }
            return new ReadOnlyCollection<byte>(arr);
        }
    }
}
