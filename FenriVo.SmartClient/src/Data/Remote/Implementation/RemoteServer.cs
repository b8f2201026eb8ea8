/*
 * Creates request builders for the management server's endpoints. Each Build method composes a URI
 * through BuildManagementServerUri from the configured management server host and pairs it with
 * one of the shared media type configurations. That configuration fixes the request formatter, the
 * response formatter and the Accept header. The method then returns a RequestBuilder, which the
 * caller authorizes and sends. The nested formatters handle XML tagged with a custom converter
 * parameter, responses read as a single string, raw stream bodies and URL-encoded forms. Every
 * builder made here carries the proxy credential provider and the ClientType constant.
 */
using System;
using System.Net;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.Utility;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.IO;
using FenriVo.Utility.Net.Http;
using FenriVo.Utility.Xml;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    internal sealed class RemoteServer : IManagementServer, IAccessControlServer
    {
        /// <summary>
        /// This is evaluated on each access, so it follows later changes to the configured
        /// management server. With no sub path, the URI points at the server root.
        /// </summary>
        public Uri BaseUri => BuildManagementServerUri();

        /// <summary>
        /// Sent as the X-ClientType header by every request built here.
        /// </summary>
        private const string ClientType = "SmartClientForMac";

        /// <summary>
        /// Static fields initialize in text order, and CreateCustomXmlAcceptHeader reads this field
        /// while CustomXmlMediaTypeConfiguration is built. This field must therefore stay declared
        /// above that configuration, or the Accept header would get a null parameter. The same
        /// value also goes into the Content-Type of XML request bodies.
        /// </summary>
        private static readonly NameValueHeaderValue CustomConverterMediaTypeParameter = new NameValueHeaderValue("CustomConverter", "SMARTCLIENT");

        /// <summary>
        /// Used only by BuildPeersRequest. It sends and reads XML through CustomXmlFormatter.
        /// </summary>
        private static readonly MediaTypeConfiguration CustomXmlMediaTypeConfiguration = new MediaTypeConfiguration
        {
            RequestFormatter = new CustomXmlFormatter(),
            ResponseFormatter = new CustomXmlFormatter(),
            AcceptHeader = CreateCustomXmlAcceptHeader()
        };

        /// <summary>
        /// The configuration for most endpoints here: JSON request bodies, JSON responses and a
        /// JSON Accept header.
        /// </summary>
        private static readonly MediaTypeConfiguration JsonMediaTypeConfiguration = new MediaTypeConfiguration
        {
            RequestFormatter = new JsonMediaTypeFormatter(),
            ResponseFormatter = new JsonMediaTypeFormatter(),
            AcceptHeader = CreateJsonAcceptHeader()
        };

        /// <summary>
        /// Used only by BuildAccessTokenRequest. The body is written as URL-encoded form data while
        /// the reply is read as JSON.
        /// </summary>
        private static readonly MediaTypeConfiguration FormAndJsonMediaTypeConfiguration = new MediaTypeConfiguration
        {
            RequestFormatter = new FormDataCollectionFormatter(),
            ResponseFormatter = new JsonMediaTypeFormatter(),
            AcceptHeader = CreateJsonAcceptHeader()
        };

        /// <summary>
        /// For form posts whose reply is read as one string. The Accept header asks for text/html,
        /// which PlainTextFormatter accepts.
        /// </summary>
        public static readonly MediaTypeConfiguration FormAndPlainTextMediaTypeConfiguration = new MediaTypeConfiguration
        {
            RequestFormatter = new FormDataCollectionFormatter(),
            ResponseFormatter = new PlainTextFormatter(),
            AcceptHeader = CreateHtmlAcceptHeader()
        };

        /// <summary>
        /// Sends a Stream unchanged as the body and reads the reply as one string.
        /// PlainStreamFormatter can only write, so the value passed must be a Stream.
        /// </summary>
        public static readonly MediaTypeConfiguration StreamAndPlainTextMediaTypeConfiguration = new MediaTypeConfiguration
        {
            RequestFormatter = new PlainStreamFormatter(),
            ResponseFormatter = new PlainTextFormatter(),
            AcceptHeader = CreateHtmlAcceptHeader()
        };

        private readonly IRegistrationConfiguration registrationConfiguration;
        private readonly IProxyCredentialProvider proxyCredentialProvider;

        /// <summary>
        /// Only the registration configuration is checked for null. The proxy credential provider
        /// is handed to every RequestBuilder, whose handler calls it each time a request is sent.
        /// </summary>
        public RemoteServer(IRegistrationConfiguration registrationConfiguration, IProxyCredentialProvider proxyCredentialProvider)
        {
            Contract.Requires<ArgumentNullException>(registrationConfiguration != null);

            this.registrationConfiguration = registrationConfiguration;
            this.proxyCredentialProvider = proxyCredentialProvider;
        }

        /// <summary>
        /// This is the only builder that targets the publicapi path instead of api. The
        /// canRegisterWithoutUser parameter is the inverse of forceGetUser: forceGetUser true sends
        /// "false", and false sends "true".
        /// </summary>
        public IRequestBuilder<AuthorizationResponse> BuildSilentRegistrationRequest(string code, string signature, bool forceGetUser)
        {
            var query = new QueryParameterCollection
            {
                { "code", code },
                { "signature", signature },
                { "canRegisterWithoutUser", forceGetUser ? "false" : "true" }
            };
            var uri = BuildManagementServerUri(subPath: "nativeclientregistration", query: query.ToQueryString(), isPublicApi: true);
            return new RequestBuilder<AuthorizationResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<AuthorizationResponse> BuildRefreshAuthorizationRequest()
        {
            // No query or body is built here; the JSON reply is read into AuthorizationResponse.
            var uri = BuildManagementServerUri(subPath: "registration/newcredentials");
            return new RequestBuilder<AuthorizationResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<EmptyResponse> BuildUniFlowOnlinePrintJobHandlingModeConfigurationRequest()
        {
            var uri = BuildManagementServerUri(subPath: "smartclient/handlingmode");
            return new RequestBuilder<EmptyResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<EmptyResponse> BuildUniFlowOnlineJobSubmissionRequest(Guid userId)
        {
            // The N format writes the id as 32 hex digits without hyphens, for example
            // smartclient/printjob/0123456789abcdef0123456789abcdef.
            var uri = BuildManagementServerUri(subPath: $"smartclient/printjob/{userId:N}");
            return new RequestBuilder<EmptyResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<UniversalOutputQueueForwardPrintJobResponse> BuildUniversalOutputQueueForwardPrintJobRequest()
        {
            var uri = BuildManagementServerUri(subPath: "devices/universaloutputqueue/print/forwardingjob");
            return new RequestBuilder<UniversalOutputQueueForwardPrintJobResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<EmptyResponse> BuildUniversalOutputQueueForwardPrintJobReadyRequest(Guid jobId)
        {
            // Uses the same hyphen-free N format for the job id as the print job path.
            var uri = BuildManagementServerUri(subPath: $"devices/universaloutputqueue/print/forwardingjob/{jobId:N}/spoolfilereadiness");
            return new RequestBuilder<EmptyResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<PeersResponse> BuildPeersRequest()
        {
            var uri = BuildManagementServerUri(subPath: "services/peers");
            // PeersResponse is deserialized with XmlSerializer through CustomXmlFormatter instead
            // of as JSON.
            return new RequestBuilder<PeersResponse>(uri, CustomXmlMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<PrinterMonitoringConfigurationResponse> BuildPrinterMonitoringConfigurationRequest()
        {
            var uri = BuildManagementServerUri(subPath: "printermonitoringconfiguration");
            return new RequestBuilder<PrinterMonitoringConfigurationResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<UniversalOutputQueuePrintersResponse> BuildUniversalOutputQueueIppPrintersRequest()
        {
            // Passes the fixed query limit=100. This path differs from the zero-trust printer list
            // only by the extra ipppdf segment.
            var uri = BuildManagementServerUri(subPath: "devices/universaloutputqueue/printers/ipppdf", query: "limit=100");
            return new RequestBuilder<UniversalOutputQueuePrintersResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<UniversalOutputQueuePrintersResponse> BuildUniversalOutputQueueZeroTrustPrintersRequest()
        {
            var uri = BuildManagementServerUri(subPath: "devices/universaloutputqueue/printers", query: "limit=100");
            return new RequestBuilder<UniversalOutputQueuePrintersResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<UniversalOutputQueueConfigurationResponse> BuildUniversalOutputQueueConfigurationRequest()
        {
            var uri = BuildManagementServerUri(subPath: "devices/universaloutputqueue/configuration/nativeclient");
            return new RequestBuilder<UniversalOutputQueueConfigurationResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<AccountingDataUploadResponse> BuildAccountingDataUploadRequest()
        {
            var uri = BuildManagementServerUri(subPath: "accounting/upload");
            // The reply is read as JSON into AccountingDataUploadResponse.
            return new RequestBuilder<AccountingDataUploadResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<DiagnosticsConfigurationResponse> BuildDiagnosticsConfigurationRequest()
        {
            var uri = BuildManagementServerUri(subPath: "diagnostics");
            return new RequestBuilder<DiagnosticsConfigurationResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<DiagnosticsUploadInformationResponse> BuildDiagnosticsUploadInformationRequest()
        {
            var uri = BuildManagementServerUri(subPath: "diagnostics/uploadinformation");
            return new RequestBuilder<DiagnosticsUploadInformationResponse>(uri, JsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        public IRequestBuilder<AccessTokenResponse> BuildAccessTokenRequest(Uri accessTokenServerUri)
        {
            // Unlike the other builders, the URI comes from the caller and is used as it is, not
            // built from the management server host.
            return new RequestBuilder<AccessTokenResponse>(accessTokenServerUri, FormAndJsonMediaTypeConfiguration, proxyCredentialProvider, ClientType);
        }

        private static MediaTypeHeaderValue CreateCustomXmlAcceptHeader()
        {
            // Produces a value such as application/xml; charset=utf-8;
            // CustomConverter=SMARTCLIENT. CharSet is assigned before the parameter is added, so
            // it is listed first.
            return new MediaTypeHeaderValue("application/xml")
            {
                CharSet = Encoding.UTF8.WebName,
                Parameters = { CustomConverterMediaTypeParameter }
            };
        }

        private static MediaTypeHeaderValue CreateJsonAcceptHeader()
        {
            return new MediaTypeHeaderValue("application/json") { CharSet = Encoding.UTF8.WebName };
        }

        /// <summary>
        /// Used by the two plain-text configurations. PlainTextFormatter supports text/html as well
        /// as text/plain, so replies of this type can be read.
        /// </summary>
        private static MediaTypeHeaderValue CreateHtmlAcceptHeader()
        {
            return new MediaTypeHeaderValue("text/html") { CharSet = Encoding.UTF8.WebName };
        }

        private Uri BuildManagementServerUri(string subPath = null, string query = null, string fragment = null, bool isPublicApi = false)
        {
            string newSubPath = isPublicApi ? "publicapi" : "api";
            var builder = new UriBuilder("https", registrationConfiguration.ManagementServer)
            {
                Path = subPath != null ? $"{newSubPath}/v1/{subPath}" : null,
                Query = query,
                Fragment = fragment
            };
            return builder.Uri;
        }

        /// <summary>
        /// Reads a text or HTML response body into one string. It cannot write, so it is only used
        /// as a response formatter.
        /// </summary>
        private sealed class PlainTextFormatter : MediaTypeFormatter
        {
            public PlainTextFormatter()
            {
                SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/plain"));
                SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
                SupportedEncodings.Add(Encoding.UTF8);
            }

            public override Task<object> ReadFromStreamAsync(Type type, System.IO.Stream readStream, System.Net.Http.HttpContent content, IFormatterLogger formatterLogger)
            {
                // The overload without a token delegates to the one with a token, passing
                // CancellationToken.None.
                return ReadFromStreamAsync(type, readStream, content, formatterLogger, System.Threading.CancellationToken.None);
            }

            public override async Task<object> ReadFromStreamAsync(Type type, System.IO.Stream readStream, System.Net.Http.HttpContent content, IFormatterLogger formatterLogger, System.Threading.CancellationToken cancellationToken)
            {
                // StreamReader picks the encoding from a byte order mark, falling back to UTF-8,
                // rather than from the content charset. Disposing the reader also closes
                // readStream.
                using (var streamReader = new System.IO.StreamReader(readStream))
                {
                    return await streamReader.ReadToEndAsync();
                }
            }

            public override bool CanReadType(Type type)
            {
                // Only string targets are accepted, so ReadAsAsync for any other type finds no
                // formatter it can use.
                return type == typeof(string);
            }

            public override bool CanWriteType(Type type)
            {
                return false;
            }
        }

        /// <summary>
        /// Serializes any type with XmlSerializer in both directions. Both reading and writing run
        /// on the thread pool through Task.Run.
        /// </summary>
        private sealed class CustomXmlFormatter : MediaTypeFormatter
        {
            public CustomXmlFormatter()
            {
                SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/xml"));
                SupportedEncodings.Add(Encoding.UTF8);
            }

            public override void SetDefaultContentHeaders(Type type, System.Net.Http.Headers.HttpContentHeaders headers, MediaTypeHeaderValue mediaType)
            {
                base.SetDefaultContentHeaders(type, headers, mediaType);
                // The base call sets the media type and charset first; the custom converter
                // parameter is appended to that Content-Type.
                headers.ContentType.Parameters.Add(CustomConverterMediaTypeParameter);
            }

            public override bool CanReadType(Type type)
            {
                // Every type is accepted here; XmlSerializer throws when it is built for a type it
                // cannot handle.
                return true;
            }

            public override bool CanWriteType(Type type)
            {
                return true;
            }

            public override Task<object> ReadFromStreamAsync(Type type, System.IO.Stream readStream, System.Net.Http.HttpContent content, IFormatterLogger formatterLogger)
            {
                Contract.Requires<ArgumentNullException>(type != null);
                Contract.Requires<ArgumentNullException>(readStream != null);

                return Task.Run(() =>
                {
                    using (var reader = XmlReader.Create(readStream))
                    {
                        var serializer = new XmlSerializer(type);
                        return serializer.Deserialize(reader);
                    }
                });
            }

            public override Task WriteToStreamAsync(Type type, object value, System.IO.Stream writeStream, System.Net.Http.HttpContent content, System.Net.TransportContext transportContext)
            {
                Contract.Requires<ArgumentNullException>(type != null);
                Contract.Requires<ArgumentNullException>(value != null);
                Contract.Requires<ArgumentNullException>(writeStream != null);

                return Task.Run(() =>
                {
                    var memoryStream = new System.IO.MemoryStream();
                    // The document is written to a memory buffer without an XML declaration. The
                    // writer has to be disposed, which flushes it, before the buffer is copied, or
                    // the end of the document could be missing. The finished bytes are then copied
                    // to writeStream in one step.
                    using (var writer = XmlWriter.Create(memoryStream, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    {
                        var serializer = new XmlSerializer(type);
                        serializer.SerializeClean(writer, value);
                    }
                    memoryStream.Position = 0;
                    memoryStream.WriteTo(writeStream);
                });
            }
        }

        /// <summary>
        /// A write-only formatter that copies a Stream value into the request body unchanged, as
        /// application/octet-stream.
        /// </summary>
        private sealed class PlainStreamFormatter : MediaTypeFormatter
        {
            public PlainStreamFormatter()
            {
                SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/octet-stream"));
                SupportedEncodings.Add(Encoding.UTF8);
            }

            public override bool CanReadType(Type type)
            {
                return false;
            }

            public override bool CanWriteType(Type type)
            {
                return true;
            }

            public override Task WriteToStreamAsync(Type type, object value, System.IO.Stream writeStream, System.Net.Http.HttpContent content, System.Net.TransportContext transportContext)
            {
                Contract.Requires<ArgumentNullException>(type != null);
                Contract.Requires<ArgumentNullException>(value != null);
                Contract.Requires<ArgumentNullException>(value is System.IO.Stream);
                Contract.Requires<ArgumentNullException>(writeStream != null);

                // Copying starts at the source stream's current position. The stream is neither
                // rewound nor disposed here.
                return (value as System.IO.Stream).CopyToAsync(writeStream);
            }
        }

        /// <summary>
        /// Writes a FormDataCollection as a URL-encoded body by turning it into a query string with
        /// QueryParameterCollection. Reading is left to the base FormUrlEncodedMediaTypeFormatter.
        /// </summary>
        private sealed class FormDataCollectionFormatter : FormUrlEncodedMediaTypeFormatter
        {
            public FormDataCollectionFormatter()
            { }

            public override bool CanWriteType(Type type)
            {
                // Only FormDataCollection can be written; PostFormAsync supplies one.
                return typeof(FormDataCollection).Equals(type);
            }

            public override Task WriteToStreamAsync(Type type, object value, System.IO.Stream writeStream, System.Net.Http.HttpContent content, System.Net.TransportContext transportContext)
            {
                Contract.Requires<ArgumentNullException>(type != null);
                Contract.Requires<ArgumentNullException>(value != null);
                Contract.Requires<ArgumentException>(value is FormDataCollection);
                Contract.Requires<ArgumentNullException>(writeStream != null);

                return Task.Run(() =>
                {
                    // StreamWriter encodes as UTF-8 without a byte order mark. Disposing it at the
                    // end of the using flushes the text into the wrapped writeStream.
                    using (var streamWriter = new System.IO.StreamWriter(new NonClosingDelegatingStream(writeStream)))
                    {
                        var queryParameters = new QueryParameterCollection((FormDataCollection)value);
                        streamWriter.Write(queryParameters.ToQueryString());
                    }
                });
            }
        }
    }
}
