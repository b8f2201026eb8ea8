using Newtonsoft.Json;
using System.Collections.Generic;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    /// <summary>
    /// Wraps the header map in a Values object, matching the JSON shape the server sends.
    /// </summary>
    public class SecurePrintJobSubmissionUploadHeaders
    {
        /// <summary>The http header name and the header values that need to be attached to the upload request.</summary>
        [JsonProperty(Required = Required.Always)]
        public required IReadOnlyDictionary<string, string> Values { get; init; }
    }
}
