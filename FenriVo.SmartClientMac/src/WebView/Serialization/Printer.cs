/*
 * Printer record exchanged with the web view through Json.NET. The IP address is held as a typed
 * value and reaches JSON only through a private string property.
 */
using System.Net;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClientMac.WebView.Serialization;

public sealed class Printer
{
  [JsonProperty("Id")]
  public required DeviceId Id { get; set; }

  [JsonProperty("Name")]
  public DeviceName? Name { get; set; }

  [JsonProperty("Model")]
  public DeviceModelName? Model { get; set; }

  [JsonProperty("Vendor")]
  public DeviceManufacturer? Vendor { get; set; }

  [JsonProperty("SerialNumber")]
  public required DeviceSerialNumber SerialNumber { get; set; }

  [JsonProperty("Location")]
  public DeviceLocationDescription? Location { get; set; }

  [JsonProperty("Description")]
  public string? Description { get; set; }

  /// <summary>
  /// Excluded so the address goes through IpAddressInternal instead, which Json.NET uses because of
  /// its JsonProperty attribute despite being private.
  /// </summary>
  [JsonIgnore]
  public FenriVo.SmartClient.Shared.Logic.Devices.DeviceIpAddress? IpAddress { get; set; }

  // Internal property for Json.NET usage
  [JsonProperty("IpAddress")]
  private string IpAddressInternal
  {
    // Serializing with a null IpAddress writes null.
    get => IpAddress == null ? null! : IpAddress!.Value.ToString();
    set => IpAddress = string.IsNullOrEmpty(value) ? null : new FenriVo.SmartClient.Shared.Logic.Devices.DeviceIpAddress(IPAddress.Parse(value));
  }
}
