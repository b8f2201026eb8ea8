using Newtonsoft.Json;
using System;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    /// <summary>
    /// Tells the client where, with what verb and with which headers to upload the document.
    /// </summary>
    public class SecurePrintJobSubmissionUploadRequestInformation
    {
        /// <summary>The absolute Uri that the document must be uploaded to.</summary>
        [JsonProperty(Required = Required.Always)]
        public required Uri Url { get; init; }

        /// <summary>The HTTP verb that needs to be used. Upload clients must use PUT. Future versions of the secure job submission service
        /// may use different verbs.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public required string Verb { get; init; }

        /// <summary>The http headers that need to be included in the request.</summary>
        [JsonProperty(Required = Required.Always)]
        public required SecurePrintJobSubmissionUploadHeaders Headers { get; init; }
    }
}
