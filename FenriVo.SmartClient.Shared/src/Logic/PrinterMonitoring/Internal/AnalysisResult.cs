/*
 * Holds the outcome of a print job analysis as read from JSON: copies, pages, page size, colour,
 * finishing bits and the services used, each under the JSON name given by its attribute.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal
{
    public sealed class AnalysisResult
    {
        [JsonProperty("Copies")]
        public uint Copies
        {
            get;
            set;
        }

        [JsonProperty("Pages")]
        public uint Pages
        {
            get;
            set;
        }

        /// <summary>
        /// Get-only and created up front, so Json.NET fills the existing container instead of
        /// replacing it; the nested ServicesUsage list works the same way, and the accounting
        /// upload copies each of its entries into a service detail.
        /// </summary>
        [JsonProperty("ResultContainer")]
        public ResultContainer Result
        {
            get;
        } = new ResultContainer();

        [JsonProperty("SizeName")]
        public string PageSizeName
        {
            get;
            set;
        }

        [JsonProperty("Colored")]
        public bool IsColored
        {
            get;
            set;
        }

        /// <summary>
        /// Stored in JSON as a hexadecimal string, e.g. "0x10" is read as 16.
        /// </summary>
        [JsonProperty("FinishingOptions")]
        [JsonConverter(typeof(HexadecimalULongJsonConverter))]
        public ulong Finishing
        {
            get;
            set;
        }

        public sealed class ResultContainer
        {
            [JsonProperty("ServicesUsage")]
            public IList<ServiceUsage> ServicesUsage
            {
                get;
            } = new List<ServiceUsage>();
        }

        public sealed class ServiceUsage
        {
            [JsonProperty("ServiceCode")]
            public uint ServiceCode
            {
                get;
                set;
            }

            [JsonProperty("Cardinality")]
            public uint Cardinality
            {
                get;
                set;
            }
        }
    }
}
