/*
 * Runs the post-update launch agent in process and sends it a relaunch request while
 * SMARTCLIENT_APP_DLL points at a file that does not exist. The launcher's failure, with its exit
 * code, must come back in the response.
 */
using FenriVo.SmartClient.InterProcessCommunication.PostUpdateLaunchAgent.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.PostUpdateLaunchAgent;
using Xunit;
using Constants = FenriVo.SmartClient.InterProcessCommunication.PostUpdateLaunchAgent.Constants;

namespace FenriVo.SmartClient.Tests.Helpers;

public sealed class PostUpdateLaunchAgentTests
{
  [Fact]
  public async Task RelaunchRequest_WhoseLauncherFails_IsAnsweredWithTheFailure()
  {
    // /usr/bin/open (README: Helper programs) exits 1 when the app it is to start is missing.
    var appDll = Environment.GetEnvironmentVariable("SMARTCLIENT_APP_DLL");
    // A fresh name under the temp folder, so no file can exist at that path.
    Environment.SetEnvironmentVariable("SMARTCLIENT_APP_DLL", Path.Combine(Path.GetTempPath(), $"missing-{Guid.NewGuid():N}.dll"));
    try
    {
      await using var agent = new HelperProgram(Constants.LogSource, Constants.SocketPath, (logger, token) => new MessageReceiver(logger, token).ListenAsync());

      var response = await agent.SendAsync(new RelaunchAfterUpdateParameters(true));

      Assert.Equal(Status.Failure, response.Status);
      Assert.Equal("macOS application launcher failed to launch SmartClient: Exit code 1.", response.FailureReason);
    }
    finally
    {
      // Restores the previous value, or null if it was unset, so later tests see the environment
      // unchanged.
      Environment.SetEnvironmentVariable("SMARTCLIENT_APP_DLL", appDll);
    }
  }
}
