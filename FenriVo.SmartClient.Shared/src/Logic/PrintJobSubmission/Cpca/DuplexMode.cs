/*
 * Duplex choice for Cpca job information. None is 0, so a default DuplexMode means no duplex, and
 * the EnumMember texts equal the names.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;

[SuppressMessage("ReSharper", "IdentifierTypo")]
public enum DuplexMode
{
    [EnumMember(Value = "None")]
    None, 

    [EnumMember(Value = "LongEdge")]
    LongEdge, 

    [EnumMember(Value = "ShortEdge")]
    ShortEdge
}
