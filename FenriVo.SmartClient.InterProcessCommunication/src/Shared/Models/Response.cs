/*
 * Reply to a request: a Status plus an optional failure reason. It is written with
 * SerializeResponse and read with DeserializeResponse.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

public class Response
{
    public Response(Status status, string? failureReason = null)
    {
        this.Status = status;
        // Null when no reason is given.
        this.FailureReason = failureReason;
    }

    [JsonConstructor]
    protected Response()
    {
    }

    [JsonProperty(nameof(Status))]
    public Status Status { get; private set; }

    [JsonProperty(nameof(FailureReason))]
    public string? FailureReason { get; private set; }
}
