/*
 * Paper source choices from Auto through Tray1 to Tray5 and then MultiPurposeTray, numbered 0 to 6
 * by declaration order. The EnumMember texts equal the member names.
 */
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Finishings;

public enum MediaSourceOption
{
    [EnumMember(Value = "Auto")]
    Auto,
    [EnumMember(Value = "Tray1")]
    Tray1,
    [EnumMember(Value = "Tray2")]
    Tray2,
    [EnumMember(Value = "Tray3")]
    Tray3,
    [EnumMember(Value = "Tray4")]
    Tray4,
    [EnumMember(Value = "Tray5")]
    Tray5,
    [EnumMember(Value = "MultiPurposeTray")]
    MultiPurposeTray
}
