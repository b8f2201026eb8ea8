/*
 * Wraps a serialized JSON response as it is read from or written to a socket.
 */
namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

public sealed class ResponseString
{
    public ResponseString(string value)
    {
        (this.Value) = (value);
    }

    public string Value { get; }
}
