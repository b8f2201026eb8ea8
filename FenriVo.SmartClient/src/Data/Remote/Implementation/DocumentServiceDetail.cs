using FenriVo.SmartClient.Data.Remote.Model;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    /// <summary>
    /// In comparison to UniFlow the JSON object names differ to not invalidate previously uploaded log entries.
    /// </summary>
    public sealed class DocumentServiceDetail
    {
        /// <summary>
        /// These names are part of the uploaded format and must stay as they are.
        /// </summary>
        [JsonProperty("ServiceCode")]
        public uint ServiceCode { get; set; }

        [JsonProperty("Cardinality")]
        public uint Cardinality { get; set; }
    }
}
