using System;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    /// <summary>
    /// A local printer handle that is equatable, so a printer can be compared without reading its
    /// properties.
    /// </summary>
    public interface IPrinter : IEquatable<IPrinter>, IDisposable
    {
        string Name { get; }

        string Description { get; }

        string DescriptiveName { get; }

        string FullName { get; }

        /// <summary>
        /// Settable so the client can turn job watching on or off for each printer.
        /// </summary>
        bool IsMonitored { get; set; }

        /// <summary>
        /// Each clone is disposed separately from the original.
        /// </summary>
        IPrinter Clone();

        /// <summary>
        /// Pause the current printer. This will not prevent apps from sending jobs to it, but those jobs won't be printed until resume() is called.
        /// </summary>
        void Pause();

        /// <summary>
        /// Resume printing to a printer.
        /// </summary>
        void Resume();

        /// <summary>
        /// Get a job list for this printer.
        /// </summary>
        IPrintJobs GetAllJobs();

        /// <summary>
        /// A subset of GetAllJobs; the returned collection must be disposed.
        /// </summary>
        IPrintJobs GetActiveJobs();

        void RemoveJobs();

        /// <summary>
        /// Looks up one job by its numeric spooler id.
        /// </summary>
        IPrintJob GetJob(uint id);
    }
}
