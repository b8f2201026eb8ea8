/*
 * Converts a Unix domain socket path to and from the raw SocketAddress bytes that Socket.Bind and
 * ConnectAsync use, for both Receiver and Sender. Serialize writes the UTF-8 path after the two
 * family bytes and adds a terminating zero. Create reads the path back up to the first zero. Two
 * endpoints are equal when their paths match.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace FenriVo.SmartClient.InterProcessCommunication.Internal;

internal class PortedUnixEndPoint : EndPoint
{
    private string filename;

    public PortedUnixEndPoint(string filename)
    {
        ArgumentException.ThrowIfNullOrEmpty(filename);
        this.filename = filename;
    }

    public override AddressFamily AddressFamily => AddressFamily.Unix;

    /// <summary>
    /// Reads path bytes from offset 2 and stops at the first zero. Example: a Size of 10 holding
    /// "abc" followed by zeros gives a length of 3 and the path "abc".
    /// </summary>
    public override EndPoint Create(SocketAddress socketAddress)
    {
        int length = socketAddress.Size - 2;
        var data = new byte[length];

        for (var i = 0; i < data.Length; i++)
        {
            data[i] = socketAddress[i + 2];
            if (data[i] == 0)
            {
                length = i;
                break;
            }
        }

        if (length == 0)
        {
            // The constructor rejects empty names, so the field is cleared after construction,
            // which gives an endpoint with an empty path.
            return new PortedUnixEndPoint("dummy") { filename = string.Empty };
        }

        return new PortedUnixEndPoint(Encoding.UTF8.GetString(data, 0, length));
    }

    public override SocketAddress Serialize()
    {
        var bytes = Encoding.UTF8.GetBytes(this.filename);

        // The size is the header plus the path plus the terminator, so a 5-byte path needs 8
        // bytes.
        SocketAddress sockAddr = new SocketAddress(this.AddressFamily, 2 + bytes.Length + 1);
        for (var i = 0; i < bytes.Length; i++)
        {
            sockAddr[2 + i] = bytes[i];
        }

        // null terminate path
        sockAddr[2 + bytes.Length] = 0;

        return sockAddr;
    }

    public override string ToString()
    {
        return this.filename;
    }

    public override int GetHashCode()
    {
        return this.filename.GetHashCode();
    }

    public override bool Equals(object? obj)
    {
        if (obj is not PortedUnixEndPoint other)
        {
            return false;
        }

        return other.filename == this.filename;
    }
}
