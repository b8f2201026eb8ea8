/*
 * Base for messages read from the web view: Json.NET builds it through the protected constructor.
 * JSON without an "Action" key is rejected.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.WebView.Serialization;

public class MessageBase
{
  [JsonConstructor]
#pragma warning disable CA1852
  protected MessageBase()
#pragma warning restore CA1852
  {
  }

  [JsonProperty("Action", Required = Required.Always)]
  public required DeviceSelectionWindowAction Action { get; init; }

  [JsonProperty("InputValue")]
  public required string InputValue { get; init; }
}
