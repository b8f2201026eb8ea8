/*
 * Holds one print job's details as read by Json.NET. Four properties take upper-case JSON keys
 * from their attributes; the rest are matched by property name.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

internal sealed class CupsJobInformation
{
  public uint JobID { get; set; }

  public string? Username { get; set; }

  public string? Jobname { get; set; }

  public int Copies { get; set; }

  [JsonProperty("FINAL_CONTENT_TYPE")]
  public string? ContentType { get; set; }

  [JsonProperty("PRINTER")]
  public string? PrinterName { get; set; }

  [JsonProperty("PRINTER_INFO")]
  public string? PrinterDescription { get; set; }

  [JsonProperty("SOFTWARE")]
  public string? Software { get; set; }

  public string? Backend { get; set; }

  public string? Filename { get; set; }
}
