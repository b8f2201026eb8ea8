/*
 * Job details sent by the CUPS backend inside a JobInformation request. Four properties map to
 * upper-case JSON keys; the rest bind by property name. CupsRequestHandler uses PrinterName, JobID
 * and Filename to find the job and its file.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class CupsJobInformation
    {
        [UsedImplicitly]
        public CupsJobInformation()
        {
        }

        public uint JobID { get; set; }

        public string Username { get; set; }

        public string Jobname { get; set; }

        public int Copies { get; set; }

        [JsonProperty("FINAL_CONTENT_TYPE")]
        public string ContentType { get; set; }

        [JsonProperty("PRINTER")]
        public string PrinterName { get; set; }

        [JsonProperty("PRINTER_INFO")]
        public string PrinterDescription { get; set; }

        [JsonProperty("SOFTWARE")]
        public string Software { get; set; }

        public string Backend { get; set; }

        public string Filename { get; set; }
    }
}
