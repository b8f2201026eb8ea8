/*
 * Payload of a RelaunchAfterUpdate request, carrying whether the update succeeded. Its Action
 * attribute lets RequestSerializer stamp the request's action and match it on read.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;

namespace FenriVo.SmartClient.InterProcessCommunication.PostUpdateLaunchAgent.Models;

[Action(Action.RelaunchAfterUpdate)]
public sealed class RelaunchAfterUpdateParameters : RequestParameters
{
    public RelaunchAfterUpdateParameters(bool wasUpdateSuccessful)
    {
        this.WasUpdateSuccessful = wasUpdateSuccessful;
    }

    /// <summary>
    /// Parameterless constructor for Json.NET; the private setter is then filled from the
    /// Parameters object.
    /// </summary>
    [JsonConstructor]
    private RelaunchAfterUpdateParameters()
    {
    }

    [JsonProperty(nameof(WasUpdateSuccessful))]
    public bool WasUpdateSuccessful { get; private set; }
}
