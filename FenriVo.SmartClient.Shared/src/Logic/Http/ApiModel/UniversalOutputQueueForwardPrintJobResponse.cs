using Newtonsoft.Json;
using System;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class UniversalOutputQueueForwardPrintJobResponse
    {
        /// <summary>
        /// Both members must be present in the reply or deserialization throws.
        /// </summary>
        [JsonConstructor]
        private UniversalOutputQueueForwardPrintJobResponse()
        {
        }

        /// <summary>
        /// Gets the universal output queue job id.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Guid JobId
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the BLOB write SAS Uri.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Uri BlobWriteSasUrl
        {
            get;
            private set;
        }
    }
}
