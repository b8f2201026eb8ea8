/*
 * Response carrying a typed Result besides the status and failure reason; it is read with
 * DeserializeResponse<T>.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

public sealed class Response<T> : Response
{
    public Response(
        Status status,
        T result,
        string? failureReason = null)
        : base(status, failureReason)
    {
        this.Result = result;
    }

    /// <summary>
    /// Json.NET constructor; Result stays at its default when the field is absent.
    /// </summary>
    [JsonConstructor]
    private Response()
    {
    }

    [JsonProperty(nameof(Result))]
    public T Result { get; private set; }
}
