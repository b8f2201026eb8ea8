/*
 * The folders, file paths and file extensions the application uses for its configuration files,
 * local print jobs and uploads.
 */
using System.IO;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface ISystemConfiguration
{
    DirectoryInfo GlobalConfigurationFolder { get; }

    FileInfo GlobalConfigurationPath { get; }

    DirectoryInfo PeerConfigurationFolder { get; }

    FileInfo PeerConfigurationPath { get; }

    DirectoryInfo WebSubmissionConfigurationFolder { get; }

    FileInfo WebSubmissionConfigurationPath { get; }

    FileInfo LocalPeerConfigurationPath { get; }

    FileInfo LocalConfigurationPath { get; }

    FileInfo UniversalOutputQueueIppConfigurationPath { get; }

    FileInfo EmergencyModeConfigurationPath { get; }

    FileInfo LocalWebSubmissionConfigurationPath { get; }

    DirectoryInfo LocalPrintJobFolder { get; }

    /// <summary>
    /// Extensions for print-job info and spool files in LocalPrintJobFolder;
    /// AccountingFileExtension goes with LocalUploadFolder.
    /// </summary>
    string PrintJobInfoExtension { get; }

    string SpoolFileExtension { get; }

    DirectoryInfo LocalUploadFolder { get; }

    string AccountingFileExtension { get; }
}
