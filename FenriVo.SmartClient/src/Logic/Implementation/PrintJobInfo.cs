/*
 * Holds a print job's data as a record that Newtonsoft.Json can serialize. Stored properties map
 * to fixed JSON names. Forwarding properties that read from AnalysisResult, and runtime-only
 * state, are marked JsonIgnore and are never persisted.
 */
namespace FenriVo.SmartClient.Logic.Implementation
{
    using System;
    using System.IO;
    using System.Collections.Concurrent;
    using Abstraction;
    using Newtonsoft.Json;

    public sealed class PrintJobInfo : IPrintJobInfo
    {
        [JsonProperty("GlobalId")]
        public GlobalPrintJobId GlobalId { get; set; }

        /// <summary>
        /// The JSON name "LocalId" differs from the property name. Changing it would stop existing
        /// JSON from loading into Id.
        /// </summary>
        [JsonProperty("LocalId")]
        public PrintJobId Id { get; set; }

        [JsonProperty("DeviceId")]
        public DeviceId DeviceId { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Time")]
        public DateTime Time { get; set; }

        [JsonProperty("PrinterName")]
        public string PrinterName { get; set; }

        [JsonProperty("AnalysisResult")]
        public AnalysisResult AnalysisResult { get; set; }
        
        [JsonProperty("SpoolFilePath")]
        public FileInfo SpoolFilePath { get; set; }

        [JsonIgnore]
        public bool HasAnalysisResult => AnalysisResult != null;

        /// <summary>
        /// Copies, Pages, PageSizeName, IsColored and Finishing dereference AnalysisResult without
        /// a check. Test HasAnalysisResult first, or a null result throws NullReferenceException.
        /// </summary>
        [JsonIgnore]
        public uint Copies => AnalysisResult.Copies;

        [JsonIgnore]
        public uint Pages => AnalysisResult.Pages;

        [JsonIgnore]
        public string PageSizeName => AnalysisResult.PageSizeName;

        [JsonIgnore]
        public bool IsColored => AnalysisResult.IsColored;

        [JsonIgnore]
        public ulong Finishing => AnalysisResult.Finishing;

        [JsonIgnore]
        public bool HasSpoolFile => SpoolFilePath != null;

        /// <summary>
        /// ShallBeDeleted is not serialized, so it is false after deserialization.
        /// </summary>
        [JsonIgnore]
        public bool ShallBeDeleted { get; set; }

        /// <summary>
        /// OutputPrinters has only a getter and is created per instance. It starts empty after
        /// deserialization, and the ConcurrentQueue lets several threads enqueue printer names.
        /// </summary>
        [JsonIgnore]
        public ConcurrentQueue<string> OutputPrinters { get; } = new ConcurrentQueue<string>();
    }
}
