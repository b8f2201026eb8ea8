/*
 * Eco-staple setting. Its EnumMember texts are the lowercase off, on and default, unlike the
 * capitalized member names.
 */
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Finishings;

public enum EcoStapleFinishingOption
{
    [EnumMember(Value = "off")]
    Off,
    [EnumMember(Value = "on")]
    On,
    [EnumMember(Value = "default")]
    Default
}
