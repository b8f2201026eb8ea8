/*
 * Lays out where configuration and spool files live, under two folders given at construction. The
 * global folder also serves as the peer and web submission folder, so global.conf, peer.conf and
 * websubmission.conf sit side by side. The local folder holds local.conf, local.peer.conf, the IPP
 * queue and emergency mode files, and the jobs and upload folders. Every path property builds a
 * new FileInfo or DirectoryInfo on each access; nothing here creates folders or checks that files
 * exist.
 */
using System.IO;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal;

internal sealed class SystemConfiguration : ISystemConfiguration
{
    private readonly DirectoryInfo localConfigurationFolder;

    public SystemConfiguration(DirectoryInfo globalConfigurationFolder, DirectoryInfo localConfigurationFolder)
    {
        // Both folders are required, because the path properties use them without further checks.
        globalConfigurationFolder.ThrowIfNull(nameof(globalConfigurationFolder));
        localConfigurationFolder.ThrowIfNull(nameof(localConfigurationFolder));

        GlobalConfigurationFolder = globalConfigurationFolder;
        this.localConfigurationFolder = localConfigurationFolder;
    }

    public DirectoryInfo GlobalConfigurationFolder { get; }

    public FileInfo GlobalConfigurationPath => new(Path.Combine(GlobalConfigurationFolder.FullName, "global.conf"));

    /// <summary>
    /// Aliases the global folder; giving it a folder of its own would move peer.conf away from
    /// global.conf, and the same holds for websubmission.conf below.
    /// </summary>
    public DirectoryInfo PeerConfigurationFolder => GlobalConfigurationFolder;

    public FileInfo PeerConfigurationPath => new(Path.Combine(PeerConfigurationFolder.FullName, "peer.conf"));

    public DirectoryInfo WebSubmissionConfigurationFolder => GlobalConfigurationFolder;

    public FileInfo WebSubmissionConfigurationPath => new(Path.Combine(WebSubmissionConfigurationFolder.FullName,
        "websubmission.conf"));

    public FileInfo LocalPeerConfigurationPath =>
        new(Path.Combine(localConfigurationFolder.FullName, "local.peer.conf"));

    public FileInfo LocalConfigurationPath => new(Path.Combine(localConfigurationFolder.FullName, "local.conf"));

    public FileInfo UniversalOutputQueueIppConfigurationPath => new(Path.Combine(localConfigurationFolder.FullName,
        "universaloutputqueueipp.conf"));

    public FileInfo EmergencyModeConfigurationPath => new(Path.Combine(localConfigurationFolder.FullName,
        "emergencymode.conf"));

    public FileInfo LocalWebSubmissionConfigurationPath => new(Path.Combine(localConfigurationFolder.FullName,
        "local.websubmission.conf"));

    public DirectoryInfo LocalPrintJobFolder => new(Path.Combine(localConfigurationFolder.FullName, "jobs"));

    /// <summary>
    /// The extensions here and below carry no leading dot: "info", "data" and "account".
    /// </summary>
    public string PrintJobInfoExtension => "info";

    public string SpoolFileExtension => "data";

    public DirectoryInfo LocalUploadFolder => new(Path.Combine(localConfigurationFolder.FullName, "upload"));
    
    public string AccountingFileExtension => "account";
}
