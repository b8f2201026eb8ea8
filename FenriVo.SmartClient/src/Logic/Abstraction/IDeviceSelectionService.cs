namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;
    using FenriVo.Ipp.Logic.Jobs;
    using FenriVo.SmartClient.Data.Configuration.Abstraction;
    using FenriVo.SmartClient.Logic.Abstraction.IppJob;
    using FenriVo.SmartClient.Logic.Events;
    using FenriVo.SmartClient.Logic.Immutable;

    /// <summary>
    /// Provides device selection capabilities
    /// </summary>
    [PublicAPI("Provides device selection logic to the UI")]
    public interface IDeviceSelectionService
    {
        /// <summary>
        /// Event that is fired when the JobInformation property's value changes.
        /// </summary>
        event EventHandler<IDeviceSelectionService, EventArgs> JobInformationChanged;

        /// <summary>
        /// Gets the job information that is provided to the selection window.
        /// </summary>
        IJobInformation JobInformation { get; }

        /// <summary>
        /// Selects a device if command line parameters require it.
        /// </summary>
        /// <param name="job">Job to select the device for</param>
        /// <param name="state">Selection state</param>
        /// <param name="excludedDeviceId">Device to exclude from selection</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>The selected printer</returns>
        Task<ISelectedPrinter> TrySelectDeviceIfNecessaryAsync(IJob job, DeviceSelectionState state, Guid? excludedDeviceId, CancellationToken cancellationToken);

        /// <summary>
        /// Handle callback from selection window.
        /// </summary>
        /// <param name="action">Action taken by the user in the selection window</param>
        /// <param name="jobId">Job whose device the user has selected</param>
        /// <param name="printer">Device the user has selected</param>
        /// <param name="timeToRememberChoice">Time to remember the users choice. Default if no duration is chosen</param>
        void PrinterSelectionWindowCallback(DeviceSelectionAction action, JobId jobId, IIppPrinter printer, TimeSpan? timeToRememberChoice);
    }
}
