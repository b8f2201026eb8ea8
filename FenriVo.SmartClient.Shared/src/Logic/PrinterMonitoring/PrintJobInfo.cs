namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

using System;
using System.Collections.Concurrent;
using System.IO;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;

/// <summary>
/// Print job record sent as JSON; the JsonIgnore members are local working state only.
/// </summary>
public sealed class PrintJobInfo : IPrintJobInfo
{
    #region Construction

    public PrintJobInfo()
    {
    }

    #endregion Construction

    #region IPrintJobInfo Implementation

    [JsonProperty("GlobalId")]
    public GlobalPrintJobId GlobalId { get; set; }
    
    /// <summary>
    /// The property is named Id in code but serialised as "LocalId".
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

    #endregion IPrintJobInfo Implementation

    #region Additional Properties

    /// <summary>
    /// The members below read AnalysisResult directly and throw when it is null, so check
    /// HasAnalysisResult first.
    /// </summary>
    [JsonIgnore]
    public bool HasAnalysisResult => this.AnalysisResult != null;

    [JsonIgnore]
    public uint Copies => this.AnalysisResult.Copies;
   
    [JsonIgnore]
    public uint Pages => this.AnalysisResult.Pages;
     
    [JsonIgnore]
    public string PageSizeName => this.AnalysisResult.PageSizeName;

    [JsonIgnore]
    public bool IsColored => this.AnalysisResult.IsColored;

    [JsonIgnore]
    public ulong Finishing => this.AnalysisResult.Finishing;

    /// <summary>
    /// Path to the spool file for this print job.
    /// </summary>
    [JsonIgnore]
    public FileInfo? SpoolFilePath { get; set; }

    /// <summary>
    /// Flag to indicate whether a spool file path is available for this print job.
    /// </summary>
    [JsonIgnore]
    public bool HasSpoolFile => SpoolFilePath != null;

    /// <summary>
    /// Flag to indicate that the print job shall be deleted automatically in the next cleanup phase.
    /// </summary>
    [JsonIgnore]
    public bool ShallBeDeleted { get; set; }

    /// <summary>
    /// Temporary output device designations while this print job is being processed.
    /// </summary>
    [JsonIgnore]
    public ConcurrentQueue<string> OutputPrinters { get; } = new();

    #endregion Additional Properties

    #region Helper Models

    /// <summary>
    /// FileInfo is stored as a path pair; reading it back uses FullPath only.
    /// </summary>
    private class FileInfoApiModel
    {
        [JsonConstructor]
        private FileInfoApiModel()
        {
        }

        public FileInfoApiModel(FileInfo fileInfo)
        {
            OriginalPath = fileInfo.FullName;
            FullPath = fileInfo.FullName;
        }

        [JsonProperty("OriginalPath")]
        public string OriginalPath { get; set; }

        [JsonProperty("FullPath")]
        public string FullPath { get; set; }

        public FileInfo GetFileInfoObject() => new FileInfo(FullPath);
    }

    #endregion Helper Models

    /// <summary>
    /// Private member that carries SpoolFilePath in and out of JSON, so the public FileInfo
    /// property stays ignored.
    /// </summary>
    [JsonProperty("SpoolFilePath")]
    private FileInfoApiModel? SpoolFilePathInternal
    {
        // A missing path is written as null and read back as null.
        get => SpoolFilePath == null ? null : new(SpoolFilePath);
        set => SpoolFilePath = value?.GetFileInfoObject();
    }
}
