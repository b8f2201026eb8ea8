/*
 * Log source name and socket path for the updater daemon; "UpdaterDaemon" has 13 characters,
 * inside LogSource's 5 to 25 range.
 */
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

namespace FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon;

public static class Constants
{
    public static readonly LogSource LogSource = new("UpdaterDaemon");

    public static readonly SocketPath SocketPath = new("/tmp/SmartClientAutoUpdateDaemon.sock");

}
