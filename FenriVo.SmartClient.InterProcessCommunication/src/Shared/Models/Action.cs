/*
 * Request kinds. Each parameter class names one through ActionAttribute, and the names travel as
 * strings in the Action field.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

public enum Action
{
    [EnumMember(Value = nameof(Action.RelaunchAfterUpdate))]
    RelaunchAfterUpdate,
    [EnumMember(Value = nameof(Action.UnattendedUpdate))]
    UnattendedUpdate,
    [EnumMember(Value = nameof(Action.LogMessage))]
    LogMessage
}
