/*
 * Stapling choices for Cpca job information, numbered 0 to 7 by declaration order with None first,
 * so a default value means no stapling.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;

[SuppressMessage("ReSharper", "IdentifierTypo")]
public enum Stapling
{
    [EnumMember(Value = "None")]
    None, 

    [EnumMember(Value = "TopLeft")]
    TopLeft, 

    [EnumMember(Value = "BottomLeft")]
    BottomLeft, 

    [EnumMember(Value = "TopRight")]
    TopRight, 

    [EnumMember(Value = "BottomRight")]
    BottomRight, 

    /// <summary>
    /// Inserting a member anywhere but the end shifts the number of every member after it.
    /// </summary>
    [EnumMember(Value = "DualLeft")]
    DualLeft, 

    [EnumMember(Value = "DualTop")]
    DualTop, 

    [EnumMember(Value = "DualSaddle")]
    DualSaddle
}
