/*
 * Immutable description of one input field, serialized with Json.NET for the web view. The
 * constructor's question and errorText become the JSON keys "subject" and "error". The field type
 * enum carries the string values written when it is serialized as text.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.WebView.Serialization;

public sealed class InputElementConfiguration(
  InputElementConfiguration.InputElementType type,
  string question,
  string label,
  string defaultValue,
  string hint,
  string errorText,
  string validationRegex)
{
  [JsonProperty("type")]
  public InputElementType Type { get; } = type;

  [JsonProperty("subject")]
  public string Subject { get; } = question;

  [JsonProperty("label")]
  public string Label { get; } = label;

  [JsonProperty("defaultValue")]
  public string DefaultValue { get; } = defaultValue;

  [JsonProperty("hint")]
  public string Hint { get; } = hint;

  [JsonProperty("error")]
  public string Error { get; } = errorText;

  [JsonProperty("validationRegex")]
  public string ValidationRegex { get; } = validationRegex;

  /// <summary>
  /// The EnumMember values are HTML input type names, e.g. DateTimeLocal is written as
  /// "datetime-local".
  /// </summary>
  public enum InputElementType
  {
    [EnumMember(Value = "text")]
    Text,
    [EnumMember(Value = "password")]
    Password,
    [EnumMember(Value = "number")]
    Number,
    [EnumMember(Value = "range")]
    Range,
    [EnumMember(Value = "tel")]
    Tel,
    [EnumMember(Value = "email")]
    Email,
    [EnumMember(Value = "url")]
    Url,
    [EnumMember(Value = "color")]
    Color,
    [EnumMember(Value = "date")]
    Date,
    [EnumMember(Value = "time")]
    Time,
    [EnumMember(Value = "datetime-local")]
    DateTimeLocal
  }
}
