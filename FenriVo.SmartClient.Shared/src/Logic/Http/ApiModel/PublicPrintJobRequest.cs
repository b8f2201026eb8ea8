using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    /// <summary>
    /// The property is renamed on the wire to EmailOrCardNumber.
    /// </summary>
    public sealed class PublicPrintJobRequest
    {
        /// <summary>The user (email, card reader number) on whose behalf the job's place in the print queue is requested.</summary>
        [JsonProperty("EmailOrCardNumber", Required = Required.Always)]
        public required PublicPrintJobUserIdentifier UserIdentifier { get; init; }
    }
}
