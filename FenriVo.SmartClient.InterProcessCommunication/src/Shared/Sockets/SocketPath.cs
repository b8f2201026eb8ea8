/*
 * Wraps the filesystem path of a Unix domain socket.
 */
namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

public sealed class SocketPath
{
    public SocketPath(string value)
    {
        this.Value = value;
    }

    public string Value { get; }
}
