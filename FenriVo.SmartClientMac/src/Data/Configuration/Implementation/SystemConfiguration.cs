/*
 * Turns the two folders given at construction into every configuration file and data folder path.
 * Peer and web submission settings resolve under the global folder. The local .conf files, the IPP
 * queue settings and the jobs and upload folders resolve under the local folder. Every path
 * property builds a fresh FileInfo or DirectoryInfo on each read, so Exists and similar checks
 * describe the disk at the time of the call.
 */
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.Utility.Contracts;

using System;
using System.IO;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
    internal sealed class SystemConfiguration : ISystemConfiguration
    {
        private readonly DirectoryInfo localConfigurationFolder;

        public SystemConfiguration(DirectoryInfo globalConfigurationFolder, DirectoryInfo localConfigurationFolder)
        {
            Contract.Requires<ArgumentNullException>(globalConfigurationFolder != null);
            Contract.Requires<ArgumentNullException>(localConfigurationFolder != null);

            GlobalConfigurationFolder = globalConfigurationFolder;
            this.localConfigurationFolder = localConfigurationFolder;
        }

        public DirectoryInfo GlobalConfigurationFolder { get; }

        /// <summary>
        /// With a global folder of /etc/app, this yields /etc/app/global.conf.
        /// </summary>
        public FileInfo GlobalConfigurationPath => new FileInfo(Path.Combine(this.GlobalConfigurationFolder.FullName, "global.conf"));

        /// <summary>
        /// Peer and web submission files share the global folder rather than having folders of
        /// their own.
        /// </summary>
        public DirectoryInfo PeerConfigurationFolder => GlobalConfigurationFolder;

        public FileInfo PeerConfigurationPath => new FileInfo(Path.Combine(PeerConfigurationFolder.FullName, "peer.conf"));

        public DirectoryInfo WebSubmissionConfigurationFolder => GlobalConfigurationFolder;

        public FileInfo WebSubmissionConfigurationPath => new FileInfo(Path.Combine(WebSubmissionConfigurationFolder.FullName, "websubmission.conf"));

        /// <summary>
        /// The local files differ from their global counterparts only by the "local." prefix and
        /// the folder they live in.
        /// </summary>
        public FileInfo LocalPeerConfigurationPath => new FileInfo(Path.Combine(this.localConfigurationFolder.FullName, "local.peer.conf"));

        public FileInfo LocalConfigurationPath => new FileInfo(Path.Combine(this.localConfigurationFolder.FullName, "local.conf"));

        public FileInfo UniversalOutputQueueIppConfigurationPath => new FileInfo(Path.Combine(this.localConfigurationFolder.FullName, "universaloutputqueueipp.conf"));

        public FileInfo LocalWebSubmissionConfigurationPath => new FileInfo(Path.Combine(this.localConfigurationFolder.FullName, "local.websubmission.conf"));

        public DirectoryInfo LocalPrintJobFolder => new DirectoryInfo(Path.Combine(this.localConfigurationFolder.FullName, "jobs"));

        /// <summary>
        /// The extensions are returned without a leading dot.
        /// </summary>
        public String PrintJobInfoExtension => "info";

        public String SpoolFileExtension => "data";

        public DirectoryInfo LocalUploadFolder => new DirectoryInfo(Path.Combine(this.localConfigurationFolder.FullName, "upload"));

        public String AccountingFileExtension => "account";
    }
}
