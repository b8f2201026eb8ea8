/*
 * A diagnostics file that can be saved locally or sent under an id, with each attempt reporting
 * success as a bool.
 */
using System.IO;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.Diagnostics;

public interface IDiagnosticsFile
{
    string DefaultExtension { get; }

    string DefaultFileName { get; }

    bool TrySave(FileInfo targetFile);

    Task<bool> TrySendAsync(string fileId);
}
