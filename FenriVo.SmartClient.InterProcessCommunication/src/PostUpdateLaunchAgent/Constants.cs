/*
 * Log source name and socket path for the post-update launch agent; the 21-character name fits
 * LogSource's 5 to 25 range.
 */
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

namespace FenriVo.SmartClient.InterProcessCommunication.PostUpdateLaunchAgent;

public static class Constants
{
    public static readonly LogSource LogSource = new("PostUpdateLaunchAgent");

    public static readonly SocketPath SocketPath = new("/tmp/SmartClientPostUpdateLaunchAgent.sock");
}
