using System.Security.Cryptography;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Models;
using FenriVo.SmartClient.UpdaterDaemon;
using Xunit;
using Constants = FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Constants;

namespace FenriVo.SmartClient.Tests.Helpers;

/// <summary>
/// The daemon's hash check through its own receiver on its socket. Both facts share the socket
/// and the package path, so they stay in this one class (run one after the other).
/// </summary>
public sealed class UpdaterDaemonTests
{
  private const string Package = "/Volumes/SmartClientMac/SmartClientForMac.pkg";

  private static HelperProgram StartDaemon() =>
    new(Constants.LogSource, Constants.SocketPath, (logger, token) => new MessageReceiver(logger, token).ListenAsync());

  [Fact]
  public async Task UnattendedUpdate_CarryingThePackageHash_IsAccepted()
  {
    // A package the user left there is used as it is; one written here is removed again.
    var folder = Directory.Exists(Path.GetDirectoryName(Package)) ? null : Directory.CreateDirectory(Path.GetDirectoryName(Package));
    var written = !File.Exists(Package);
    if (written)
    {
      File.WriteAllText(Package, "package");
    }

    try
    {
      var sha256 = Convert.ToBase64String(SHA256.HashData(File.ReadAllBytes(Package)));
      await using var daemon = StartDaemon();

      var response = await daemon.SendAsync(new UnattendedUpdateParameters(false, sha256));

      // Ending the daemon cancels the install it would start 30 s later.
      Assert.Equal(Status.Success, response.Status);
    }
    finally
    {
      if (written)
      {
        File.Delete(Package);
      }

      folder?.Delete();
    }
  }

  [Fact]
  public async Task UnattendedUpdate_CarryingAnotherHash_IsRefused()
  {
    await using var daemon = StartDaemon();

    var response = await daemon.SendAsync(new UnattendedUpdateParameters(true, "not-the-package-hash="));

    Assert.Equal(Status.Failure, response.Status);
    Assert.Equal("File hash does not match.", response.FailureReason);
  }
}
