using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    /// <summary>
    /// Every member is required; a reply missing one throws while deserializing.
    /// </summary>
    public sealed class PublicPrintJobResponse
    {
        /// <summary>The GUID assigned to the submission by the secure job submission backend.</summary>
        [JsonProperty(Required = Required.Always)]
        public required string SubmissionId { get; init; }

        /// <summary>The maximum number of bytes that may be uploaded.</summary>
        [JsonProperty(Required = Required.Always)]
        public required int MaximumSubmissionSize { get; init; }

        /// <summary>Instructions to upload the document.</summary>
        [JsonProperty(Required = Required.Always)]
        public required SecurePrintJobSubmissionUploadRequestInformation SubmissionUploadRequest { get; init; }
    }
}
