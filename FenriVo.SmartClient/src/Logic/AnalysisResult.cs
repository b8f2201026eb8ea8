/*
 * Maps the JSON result of analysing a print job: copy and page counts, page size name, colour
 * flag, the services used with their cardinalities, and finishing flags that
 * HexadecimalULongJsonConverter reads and writes as a hex string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FenriVo.SmartClient.Logic
{
    public sealed class AnalysisResult
    {
        [JsonProperty("Copies")]
        public uint Copies { get; set; }

        [JsonProperty("Pages")]
        public uint Pages { get; set; }

        [JsonProperty("SizeName")]
        public string PageSizeName { get; set; }

        [JsonProperty("Colored")]
        public bool IsColored { get; set; }

        /// <summary>
        /// Get-only and created up front, so it is never null and Json.NET fills the existing
        /// container's list.
        /// </summary>
        [JsonProperty("ResultContainer")]
        public ResultContainer Result { get; } = new ResultContainer();
        [JsonProperty("FinishingOptions")]
        [JsonConverter(typeof(HexadecimalULongJsonConverter))]
        public ulong Finishing { get; set; }

        public sealed class ResultContainer
        {
            [JsonProperty("ServicesUsage")]
            public IList<ServiceUsage> ServicesUsage { get; } = new List<ServiceUsage>();
        }

        public sealed class ServiceUsage
        {
            [JsonProperty("ServiceCode")]
            public uint ServiceCode { get; set; }

            [JsonProperty("Cardinality")]
            public uint Cardinality { get; set; }
        }
    }
}
