using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.WebView.Serialization;

/// <summary>
/// Immutable message description; link and link text are optional and stay null when not given.
/// </summary>
public sealed class MessageConfiguration(
  MessageConfiguration.MessageType type,
  string title,
  string description,
  Uri? link = null,
  string? linkText = null)
{
  [JsonProperty("type")]
  public MessageType Type { get; } = type;

  [JsonProperty("title")]
  public string Title { get; } = title;

  [JsonProperty("description")]
  public string Description { get; } = description;

  [JsonProperty("link")]
  public Uri? Link { get; } = link;

  [JsonProperty("linkText")]
  public string? LinkText { get; } = linkText;

  /// <summary>
  /// The EnumMember values are the upper-case wire strings, used only when a string enum converter
  /// is active.
  /// </summary>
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
