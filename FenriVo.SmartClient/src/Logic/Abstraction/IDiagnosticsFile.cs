namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System.Threading.Tasks;
    using JetBrains.Annotations;

    /// <summary>
    /// Provides access to a diagnostics file.
    /// </summary>
    [PublicAPI("A class that provides access to a diagnostics file.")]
    public interface IDiagnosticsFile
    {
        /// <summary>Gets the default file extension for this file.</summary>
        string DefaultExtension { get; }

        /// <summary>
        /// Tries to save the diagnostics file to disk by showing a file save dialog and persist the file contents to disk as soon as the user confirms the dialog.
        /// </summary>
        /// <param name="filename">Default filename to display.</param>
        /// <returns>A value indicating whether the file was successfully saved to the specified location; if false, the operation was canceled.</returns>
        bool TrySave(string filename);

        /// <summary>
        /// Tries to send a diagnostics file to the UniFLOW Online server.
        /// </summary>
        /// <param name="fileId">The file id.</param>
        /// <returns>Returns a value indicating whether the file could be sent or is null.</returns>
        Task<bool> TrySendAsync(string fileId);
    }
}
