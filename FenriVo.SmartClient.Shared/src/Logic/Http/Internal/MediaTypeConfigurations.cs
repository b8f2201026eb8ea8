/*
 * Defines the fixed request/response pairings an HTTP client picks from: each public static
 * MediaTypeConfiguration combines a formatter that writes the request body, a formatter that reads
 * the response, and the Accept header to send. The private formatters cover XML through
 * XmlSerializer, JSON with extra converters, form-urlencoded bodies built from FormDataCollection,
 * raw stream uploads and plain-text responses. The XML path tags both its Accept header and its
 * request Content-Type with the shared CustomConverter=SMARTCLIENT parameter.
 * QueryParameterCollection turns key/value pairs into the ampersand-joined form body.
 */
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.Utility.Collections;
using FenriVo.Utility.System;
using FenriVo.Utility.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using FenriVo.Utility.IO;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

internal static class MediaTypeConfigurations
{
    /// <summary>
    /// Static fields initialise in textual order, so this must stay above
    /// CustomXmlMediaTypeConfiguration; moving it below would make CreateCustomXmlAcceptHeader add
    /// a null parameter.
    /// </summary>
    private static readonly NameValueHeaderValue CustomConverterMediaTypeParameter
        = new NameValueHeaderValue("CustomConverter", "SMARTCLIENT");

    private static MediaTypeHeaderValue CreateCustomXmlAcceptHeader()
    {
        // Produces an Accept value of application/xml with charset utf-8 plus
        // CustomConverter=SMARTCLIENT, matching the parameter CustomXmlFormatter stamps onto
        // outgoing Content-Type.
        return new MediaTypeHeaderValue("application/xml")
        {
            CharSet = System.Text.Encoding.UTF8.WebName,
            Parameters = { CustomConverterMediaTypeParameter }
        };
    }

    public static readonly MediaTypeConfiguration CustomXmlMediaTypeConfiguration = new()
    {
        RequestFormatter = new CustomXmlFormatter(),
        ResponseFormatter = new CustomXmlFormatter(),
        AcceptHeader = CreateCustomXmlAcceptHeader()
    };

    private static MediaTypeHeaderValue CreateJsonAcceptHeader()
    {
        return new MediaTypeHeaderValue("application/json")
        {
            CharSet = System.Text.Encoding.UTF8.WebName,
        };
    }
    public static readonly MediaTypeConfiguration JsonMediaTypeConfiguration = new()
    {
        RequestFormatter = new CustomJsonFormatter(),
        ResponseFormatter = new CustomJsonFormatter(),
        AcceptHeader = CreateJsonAcceptHeader()
    };

    private static MediaTypeHeaderValue CreateHtmlAcceptHeader()
    {
        return new MediaTypeHeaderValue("text/html")
        {
            CharSet = System.Text.Encoding.UTF8.WebName,
        };
    }

    /// <summary>
    /// Sends a form-urlencoded body but expects JSON back, so the Accept header is JSON rather than
    /// form.
    /// </summary>
    public static readonly MediaTypeConfiguration FormAndJsonMediaTypeConfiguration = new()
    {
        RequestFormatter = new FormDataCollectionFormatter(),
        ResponseFormatter = new CustomJsonFormatter(),
        AcceptHeader = CreateJsonAcceptHeader()
    };
    /// <summary>
    /// Both plain-text pairings ask for text/html, which PlainTextFormatter accepts alongside
    /// text/plain and reads only into a string.
    /// </summary>
    public static readonly MediaTypeConfiguration FormAndPlainTextMediaTypeConfiguration = new()
    {
        RequestFormatter = new FormDataCollectionFormatter(),
        ResponseFormatter = new PlainTextFormatter(),
        AcceptHeader = CreateHtmlAcceptHeader()
    };
    public static readonly MediaTypeConfiguration StreamAndPlainTextMediaTypeConfiguration = new()
    {
        RequestFormatter = new PlainStreamFormatter(),
        ResponseFormatter = new PlainTextFormatter(),
        AcceptHeader = CreateHtmlAcceptHeader()
    };

    private sealed class PlainTextFormatter : MediaTypeFormatter
    {
        public PlainTextFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/plain"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
            SupportedEncodings.Add(Encoding.UTF8);
        }

        public override Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            return ReadFromStreamAsync(type, readStream, content, formatterLogger, CancellationToken.None);
        }
        public override async Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger, CancellationToken cancellationToken)
        {
            // Disposing the StreamReader also disposes readStream, so the response stream cannot
            // be read again afterwards.
            using (var reader = new StreamReader(readStream))
            {
                return await reader.ReadToEndAsync(cancellationToken);
            }
        }

        public override bool CanReadType(Type type)
        {
            return type == typeof(string);
        }

        public override bool CanWriteType(Type type)
        {
            return false;
        }
    }

    private sealed class CustomXmlFormatter : MediaTypeFormatter
    {
        public CustomXmlFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/xml"));
            SupportedEncodings.Add(System.Text.Encoding.UTF8);
        }

        public override void SetDefaultContentHeaders(Type type, HttpContentHeaders headers, MediaTypeHeaderValue mediaType)
        {
            base.SetDefaultContentHeaders(type, headers, mediaType);
            // Runs after the base sets Content-Type; if no Content-Type was set, the null check
            // skips tagging instead of throwing.
            headers.ContentType?.Parameters.Add(CustomConverterMediaTypeParameter);
        }

        /// <summary>
        /// Accepts every type; whether a type really works only shows when XmlSerializer is
        /// constructed or runs.
        /// </summary>
        public override bool CanReadType(Type type)
        {
            return true;
        }

        public override bool CanWriteType(Type type)
        {
            return true;
        }

        public override Task<object> ReadFromStreamAsync(Type type,
            Stream readStream, HttpContent content,
            IFormatterLogger formatterLogger)
        {
            type.ThrowIfNull();
            readStream.ThrowIfNull();

            using var reader = XmlReader.Create(readStream);

            // XmlSerializer is built for the requested type on each call and deserialises
            // synchronously, so the task is already complete when returned.
            return Task.FromResult(new XmlSerializer(type).Deserialize(reader));
        }


        public override Task WriteToStreamAsync(Type type, object value, Stream writeStream,
            HttpContent content, TransportContext transportContext)
        {
            type.ThrowIfNull();
            value.ThrowIfNull();
            writeStream.ThrowIfNull();

            //XML'i çıkartıyoruz doğrudan asıl streame yapmıyoruz, çünkü hata olursa hata class'ını üretirken sorun çıkacak workaround
            using var memoryStream = new MemoryStream();

            // The writer is disposed at the end of this block, flushing all XML into memoryStream
            // before it is copied; OmitXmlDeclaration keeps the body free of a leading
            // declaration.
            using (var writer = XmlWriter.Create(memoryStream, new XmlWriterSettings() { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(type).SerializeClean(writer, value);
            }

            memoryStream.Position = 0;
            new StreamReader(memoryStream).ReadToEnd();
            memoryStream.Position = 0;

            // MemoryStream.WriteTo copies the whole buffer to writeStream in one synchronous call,
            // which is why a completed task is returned.
            memoryStream.WriteTo(writeStream);
            return Task.CompletedTask;
        }
    }

    private sealed class CustomJsonFormatter : JsonMediaTypeFormatter
    {
        public CustomJsonFormatter()
        {
            SerializerSettings.Converters.Add(new StrongTypeJsonConverter());
            // StringEnumConverter makes enums travel as their member names instead of numbers in
            // both directions.
            SerializerSettings.Converters.Add(new StringEnumConverter());
        }
    }

    /// <summary>
    /// Write-only formatter for uploading an existing Stream as application/octet-stream;
    /// CanReadType is false.
    /// </summary>
    private sealed class PlainStreamFormatter : MediaTypeFormatter
    {
        public PlainStreamFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/octet-stream"));
            SupportedEncodings.Add(System.Text.Encoding.UTF8);
        }

        public override bool CanReadType(Type type)
        {
            return false;
        }

        public override bool CanWriteType(Type type)
        {
            return true;
        }

        public override async Task WriteToStreamAsync(Type type, object value, Stream writeStream,
            HttpContent content, TransportContext transportContext)
        {
            type.ThrowIfNull();
            value.ThrowIfNull();
            writeStream.ThrowIfNull();

            if (value is not Stream stream)
            {
                throw new ArgumentException("value must be Stream.");
            }

            // Copies from the source stream's current position to its end; a stream already read
            // to the end sends an empty body.
            await stream.CopyToAsync(writeStream);
        }
    }

    private sealed class FormDataCollectionFormatter : FormUrlEncodedMediaTypeFormatter
    {
        public FormDataCollectionFormatter()
        {

        }
        /// <summary>
        /// Only FormDataCollection can be written; reading still uses the inherited form-urlencoded
        /// behaviour.
        /// </summary>
        public override bool CanWriteType(Type type)
        {
            return type == typeof(FormDataCollection);
        }
        public override async Task WriteToStreamAsync(Type type, object value, Stream writeStream,
            HttpContent content, TransportContext transportContext)
        {
            type.ThrowIfNull();
            value.ThrowIfNull();
            writeStream.ThrowIfNull();

            if (value is not FormDataCollection formDataCollection)
            {
                throw new InvalidOperationException("value must be FormDataCollection");
            }

            // Disposing the StreamWriter when the method ends flushes the query string; it
            // disposes the NonClosingDelegatingStream wrapper rather than writeStream itself.
            using var writer = new StreamWriter(new NonClosingDelegatingStream(writeStream));
            await writer.WriteAsync(new QueryParameterCollection(formDataCollection).ToQueryString());
        }
    }

}

/// <summary>
/// A string dictionary that renders as an application/x-www-form-urlencoded body or query string.
/// </summary>
public sealed class QueryParameterCollection : Dictionary<string, string>
{
    public QueryParameterCollection()
    {
    }

    public QueryParameterCollection(IEnumerable<KeyValuePair<string, string>> collection)
    {
        this.AddRange(collection);
    }

    public string ToQueryString()
    {
        // Each key and value is encoded separately before joining, e.g. {"a b": "x&y"} gives
        // "a+b=x%26y"; two entries become "k1=v1&k2=v2", and an empty collection yields an empty
        // string.
        return string.Join("&",
            this.Select(parameter =>
                WebUtility.UrlEncode(parameter.Key)
                + "=" + WebUtility.UrlEncode(parameter.Value)));
    }
}
