/*
 * Immutable message for the web view. Only its type is required; title, text, link and link text
 * default to null. The text parameter is written under the key "description". Types are written as
 * upper-case strings such as "SUCCESS".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.WebView.Serialization;

public sealed class MessageConfiguration(
  MessageConfiguration.MessageType messageType,
  string? title = null,
  string? text = null,
  Uri? linkTarget = null,
  string? linkText = null)
{
  [JsonProperty("type")]
  public MessageType Type { get; } = messageType;

  [JsonProperty("title")]
  public string Title { get; } = title;

  [JsonProperty("description")]
  public string Description { get; } = text;

  [JsonProperty("link")]
  public Uri? Link { get; } = linkTarget;

  [JsonProperty("linkText")]
  public string? LinkText { get; } = linkText;

  public enum MessageType
  {
    [EnumMember(Value = "SUCCESS")]
    Success,
    [EnumMember(Value = "INFO")]
    Info,
    [EnumMember(Value = "WARNING")]
    Warning,
    [EnumMember(Value = "ERROR")]
    Error,
    [EnumMember(Value = "NONE")]
    None
  }
}
