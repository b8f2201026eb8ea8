/*
 * Base request envelope holding only the Action, which DeserializeRequest reads before it chooses
 * a parameter type.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

// Wrapper for isolated request
public class Request
{
    public Request(Action action)
    {
        this.Action = action;
    }

    [JsonConstructor]
    protected Request()
    {
    }

    [JsonProperty(nameof(Action), Required = Required.Always)]
    public Action Action { get; private set; }
}
