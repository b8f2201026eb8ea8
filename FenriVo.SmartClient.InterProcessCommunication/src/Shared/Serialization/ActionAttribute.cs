/*
 * Marks a RequestParameters class with its Action. RequestSerializer reads it by reflection and
 * throws for unmarked types.
 */
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;

[AttributeUsage(AttributeTargets.Class)]
internal sealed class ActionAttribute : Attribute
{
    public ActionAttribute(Action action)
    {
        this.Action = action;
    }

    public Action Action { get; }
}
