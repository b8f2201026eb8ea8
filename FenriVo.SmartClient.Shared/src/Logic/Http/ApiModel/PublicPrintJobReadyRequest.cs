using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    /// <summary>
    /// The submission type is fixed and is always sent as HarmonizedPdf.
    /// </summary>
    public sealed class PublicPrintJobReadyRequest
    {
        /// <summary>Gets the type of job that was uploaded.</summary>
        [JsonProperty(Required = Required.Always)]
        public string SubmissionType { get => "HarmonizedPdf"; }

        /// <summary>Gets the job name.</summary>
        [JsonProperty(Required = Required.Always)]
        public required string JobName { get; init; }

        /// <summary>The finishing options.</summary>
        [JsonProperty(Required = Required.Always)]
        public required FinishingOptionsApiModel FinishingOptions { get; init; }
    }
}
