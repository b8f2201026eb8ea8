using System;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.AspNetCore.Mvc.Formatters.Xml;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Diagnostics;
using FenriVo.Utility.Xml;

namespace FenriVo.AspNetCore.Formatters
{
    /// <summary>
    /// Represents an <see cref="XmlSerializerOutputFormatter"/> that serializes clean without namespace definitions.
    /// </summary>
    public sealed class XmlSerializerCleanOutputFormatter : XmlSerializerOutputFormatter
    {
        /// <summary>
        /// Initializes a new <see cref="XmlSerializerCleanOutputFormatter"/> class without namespace definitions.
        /// </summary>
        public XmlSerializerCleanOutputFormatter()
        {
        }

        /// <summary>
        /// Initializes a new <see cref="XmlSerializerCleanOutputFormatter"/> class without namespace definitions.
        /// </summary>
        /// <param name="writerSettings">The <see cref="XmlWriterSettings"/> used to configure the <see cref="XmlWriter"/> instance used.</param>
        /// <remarks>
        /// The <see cref="XmlWriterSettings.Encoding"/> of <paramref name="writerSettings"/> is used to configure the <see cref="XmlWriter"/> 
        /// instance used only if <see cref="M:WriteResponseBodyAsync(OutputFormatterWriteContext,Encoding)"/> is called with a <c>null</c> 
        /// <see cref="Encoding"/> parameter.
        /// </remarks>
        public XmlSerializerCleanOutputFormatter(XmlWriterSettings writerSettings) : base(writerSettings)
        {
            Contract.Requires<ArgumentNullException>(writerSettings != null);
        }

        /// <summary>
        /// Writes the body content to the response using the specified context and encoding asynchronously.
        /// </summary>
        /// <param name="context">The <see cref="T:Microsoft.AspNetCore.Mvc.Formatters.OutputFormatterWriteContext" /> to use when writing the response.</param>
        /// <param name="selectedEncoding">The <see cref="T:System.Text.Encoding" /> to use when writing the response.</param>
        /// <returns>
        /// A task representing the asynchronous operation.
        /// </returns>
        public override async Task WriteResponseBodyAsync(OutputFormatterWriteContext context,
            Encoding selectedEncoding)
        {
            Argument.Assert<ArgumentNullException>(() => context != null);
            Argument.Assert<ArgumentNullException>(() => selectedEncoding != null);

            // The shared settings are cloned so the per-request encoding never changes the
            // formatter's own WriterSettings, which other concurrent requests read.
            var xmlWriterSettings = WriterSettings.Clone();
            xmlWriterSettings.Encoding = selectedEncoding;

            var valueToWrite = context.Object;

            // GetSerializableType may map the declared type to a wrapper type; when it differs,
            // the value must be wrapped before serializing or the cached serializer would get an
            // object of the wrong type.
            var serializableType = GetSerializableType(context.ObjectType);

            if (serializableType != null && serializableType != context.ObjectType)
            {
                var wrapperProvider =
                    WrapperProviderFactories.GetWrapperProvider(
                        new WrapperProviderContext(context.ObjectType, isSerialization: true));
                valueToWrite = wrapperProvider.Wrap(valueToWrite);
            }

            // The serializer is looked up for the serializable (possibly wrapper) type, matching
            // the value produced above.
            var xmlSerializer = GetCachedSerializer(serializableType);

            // The text writer uses the clone's encoding, so the bytes written match the encoding
            // the XML writer declares.
            using (var textWriter = context.WriterFactory(context.HttpContext.Response.Body, xmlWriterSettings.Encoding))
            {
                // The XML writer is disposed before the flush so everything it buffered reaches
                // the text writer first.
                using (var xmlWriter = CreateXmlWriter(textWriter, xmlWriterSettings))
                {
                    // SerializeClean writes the value without namespace declarations, which is the
                    // difference from the base formatter's output.
                    xmlSerializer.SerializeClean(xmlWriter, valueToWrite);
                }

                // Flushing asynchronously pushes the text writer's buffer to the response body
                // before it is disposed.
                await textWriter.FlushAsync();
            }
        }
    }
}
