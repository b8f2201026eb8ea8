/*
 * Wraps a serialized JSON request as it travels over the socket.
 */
namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

public sealed class RequestString
{
    public RequestString(string value)
    {
        this.Value = value;
    }

    public string Value { get; }
}
