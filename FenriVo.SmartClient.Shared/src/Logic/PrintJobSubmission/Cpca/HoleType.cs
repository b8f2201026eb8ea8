/*
 * Hole types. There is no None member and Dual is 0, so a default HoleType is Dual rather than no
 * holes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;

[SuppressMessage("ReSharper", "IdentifierTypo")]
public enum HoleType
{
    [EnumMember(Value = "Dual")]
    Dual,
    
    [EnumMember(Value = "Triple")]
    Triple,

    [EnumMember(Value = "QuadFrench")]
    QuadFrench,

    [EnumMember(Value = "QuadSwedish")]
    QuadSwedish
}
