using FenriVo.SmartClient.Data.Remote.Model;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    /// <summary>
    /// In comparison to UniFlow the JSON object names differ to not invalidate previously uploaded log entries.
    /// </summary>
    public sealed class AccountingUploadRequest
    {
        /// <summary>
        /// The JSON names are fixed by entries already uploaded, so renaming a property must keep
        /// its JsonProperty name.
        /// </summary>
        [JsonProperty("JobInfo")]
        public AccountingPrintJobInfo JobInfo { get; set; } = new AccountingPrintJobInfo();

        /// <summary>
        /// Written as a UTC file time number, not as an ISO date string.
        /// </summary>
        [JsonProperty("PrintedTime")]
        [JsonConverter(typeof(DateTimeToFileTimeJsonConverter))]
        public DateTime PrintedTime { get; set; }

        /// <summary>
        /// The list is written through its own converter, so the plain shape of
        /// DocumentServiceDetail is not what reaches the wire.
        /// </summary>
        [JsonProperty("CDocumentServiceDetails")]
        [JsonConverter(typeof(DocumentServiceDetailListJsonConverter))]
        public List<DocumentServiceDetail> ServiceDetails { get; set; } = new List<DocumentServiceDetail>();
    }
}
