/*
 * Hole position, with None as 0 and Left as 1. The EnumMember texts equal the names.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;

[SuppressMessage("ReSharper", "IdentifierTypo")]
public enum HolePosition
{
    [EnumMember(Value = "None")]
    None,

    [EnumMember(Value = "Left")]
    Left
}
