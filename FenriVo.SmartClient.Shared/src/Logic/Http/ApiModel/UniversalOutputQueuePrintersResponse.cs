/*
 * A list of printers read from JSON together with TotalCount and ExceededLimit, created only
 * through the private JsonConstructor.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class UniversalOutputQueuePrintersResponse
    {
        /// <summary>
        /// Starts as an empty list with capacity zero, so it is non-null when the JSON omits
        /// Values.
        /// </summary>
        [JsonProperty("Values")]
        public List<UniversalOutputQueuePrinter> Values
        {
            get;
            set;
        } = new(0);

        [JsonProperty("TotalCount")]
        public uint TotalCount
        {
            get;
            set;
        }

        [JsonProperty("ExceededLimit")]
        public bool ExceededLimit
        {
            get;
            set;
        }

        [JsonConstructor]
        private UniversalOutputQueuePrintersResponse()
        {
        }
    }
}
