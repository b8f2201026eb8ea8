/*
 * Outcome of a request; with StringEnumConverter, JSON holds the names rather than numbers.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

public enum Status
{
    [EnumMember(Value = nameof(Status.Declined))]
    Declined,
    [EnumMember(Value = nameof(Status.Accepted))]
    Accepted,
    [EnumMember(Value = nameof(Status.Success))]
    Success,
    [EnumMember(Value = nameof(Status.Failure))]
    Failure
}
