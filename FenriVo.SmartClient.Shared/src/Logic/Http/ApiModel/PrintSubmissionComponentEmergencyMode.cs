/*
 * Emergency-mode options for a submission component. The EnumMember texts equal the member names,
 * and the numbers follow declaration order, so reordering the members changes them.
 */
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public enum PrintSubmissionComponentEmergencyMode
{
    [EnumMember(Value = "PreferLocal")]
    PreferLocal,
    [EnumMember(Value = "OnlyLocal")]
    OnlyLocal,
    [EnumMember(Value = "Unchanged")]
    Unchanged
}
