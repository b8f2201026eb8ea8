/*
 * Sends one request per call over a new Unix socket connection and returns the reply. Each call
 * opens the connection, writes the request, and reads the response until a short read. The stream,
 * which owns the socket, is then disposed. A connect failure surfaces as an exception, which
 * Logger catches in order to cache its messages.
 */
using System.Net.Sockets;
using FenriVo.SmartClient.InterProcessCommunication.Internal;
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

public sealed class Sender
{
    private readonly SocketPath socketPath;
    private readonly CancellationToken cancellationToken;

    public Sender(SocketPath socketPath, CancellationToken cancellationToken)
    {
        this.socketPath = socketPath;
        this.cancellationToken = cancellationToken;
    }

    public async Task<ResponseString> SendAsync(RequestString request)
    {
        request.ThrowIfNull(nameof(request));

        using var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP);

        var endPoint = new PortedUnixEndPoint(this.socketPath.Value);

        await socket.ConnectAsync(endPoint, this.cancellationToken);

        await using var networkStream = new NetworkStream(socket, true);

        networkStream.WriteString(request.Value);

        return new ResponseString(networkStream.ReadString(this.cancellationToken));
    }
}
