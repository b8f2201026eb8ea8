/*
 * Typed request envelope that adds the parameters to the Action. TResponse only ties the request
 * to its expected response type and is not stored.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

public sealed class Request<TRequestParameters, TResponse> : Request
    where TRequestParameters : RequestParameters
    where TResponse : Response
{
    public Request(Action action, TRequestParameters parameters)
        : base(action)
    {
        this.Parameters = parameters;
    }

    [JsonConstructor]
    private Request()
    {
    }

    [JsonProperty(nameof(Parameters))]
    public TRequestParameters Parameters { get; private set; }
}
