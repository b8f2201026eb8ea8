/*
 * Payload of an UnattendedUpdate request: whether to relaunch afterwards, and a Sha256 string. It
 * is sent through RequestSerializer under the Action named by its attribute.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;

namespace FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Models;

[Action(Action.UnattendedUpdate)]
public sealed class UnattendedUpdateParameters : RequestParameters
{
    public UnattendedUpdateParameters(bool relaunchAfterUpdate, string sha256)
    {
        this.RelaunchAfterUpdate = relaunchAfterUpdate;
        this.Sha256 = sha256;
    }

    [JsonConstructor]
    private UnattendedUpdateParameters()
    {
    }

    [JsonProperty(nameof(RelaunchAfterUpdate))]
    public bool RelaunchAfterUpdate { get; private set; }

    /// <summary>
    /// A request without Sha256 fails to deserialize, while RelaunchAfterUpdate defaults to false
    /// when absent.
    /// </summary>
    [JsonProperty(nameof(Sha256), Required = Required.Always)]
    public string Sha256 { get; private set; }
}
