/*
 * The socket path that every Logger instance sends its log requests to.
 */
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

namespace FenriVo.SmartClient.InterProcessCommunication.Logging;

public static class Constants
{
    public static readonly SocketPath SocketPath = new("/tmp/SmartClientLogWriter.sock");
}
