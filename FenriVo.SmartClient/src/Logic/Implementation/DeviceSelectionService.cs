/*
 * Picks the IPP printer a job goes to. It uses a remembered choice that has not expired, or picks
 * automatically when there is exactly one candidate, or opens a selection dialog and polls until
 * the user answers. When a dialog is needed, ShowDeviceSelectionWindowAsync publishes
 * JobInformation, raises JobInformationChanged and waits on isWindowShowing.
 * PrinterSelectionWindowCallback clears that flag after storing the answer in lastSelectedPrinter,
 * and possibly in rememberedDevice. The dialog and the waiting call talk only through these
 * fields, so the callback must reach this same instance while the wait loop runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Configuration.Abstraction.IppSubmission;
using FenriVo.SmartClient.Data.Configuration.Abstraction.UniversalOutput;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction.IppJob;
using FenriVo.SmartClient.Logic.Events;
using FenriVo.SmartClient.Logic.Immutable;
using FenriVo.SmartClient.Logic.Implementation.IppJob;
using FenriVo.SmartClient.ViewModel.Abstraction;
using Resources;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class DeviceSelectionService : IDeviceSelectionService
    {
        private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
        private readonly IDialogs dialogs;
        private readonly ILogger logger;
        /// <summary>
        /// Set before the dialog opens and cleared by the callback; the wait loop polls it every
        /// 100 ms.
        /// </summary>
        private bool isWindowShowing;
        /// <summary>
        /// The job the dialog was opened for; the callback only compares its Id with the incoming
        /// one to log a mismatch.
        /// </summary>
        private IJob job;
        /// <summary>
        /// Result handed back to callers. It survives between calls, so a Continue answer returns
        /// the previous value, and it preselects the printer in the next dialog.
        /// </summary>
        private ISelectedPrinter lastSelectedPrinter;
        /// <summary>
        /// A choice that is reused, with its expiry time, until GetRememberedDeviceSelection finds
        /// it stale.
        /// </summary>
        private IRememberedPrinter rememberedDevice;

        public DeviceSelectionService(IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration, IDialogs dialogs, ILogger logger)
        {
            universalOutputQueueIppConfiguration.ThrowIfNull(nameof(universalOutputQueueIppConfiguration));
            dialogs.ThrowIfNull(nameof(dialogs));
            logger.ThrowIfNull(nameof(logger));

            this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration;
            this.dialogs = dialogs;
            this.logger = logger;
        }

        public IJobInformation JobInformation { get; set; }

        public event EventHandler<IDeviceSelectionService, EventArgs> JobInformationChanged;

        public async Task<ISelectedPrinter> TrySelectDeviceIfNecessaryAsync(IJob job, DeviceSelectionState state, Guid? excludedDeviceId, CancellationToken cancellationToken)
        {
            try
            {
                var rememberedDevice = GetRememberedDeviceSelection();
                // A remembered secure-print choice has a null Printer, so its Id is null and never
                // equals an excluded id, so it is always reused while valid.
                if (rememberedDevice is not null && (!excludedDeviceId.HasValue || rememberedDevice.Printer?.Id != excludedDeviceId))
                {
                    return rememberedDevice;
                }

                // The count includes the null secure-print entry when that option is enabled, so
                // one real printer plus secure print gives a count of 2 and opens the dialog.
                var availableDevices = GetAvailableDevices(excludedDeviceId);
                if (availableDevices.Count == 0)
                {
                    // With no candidates at all, the dialog opens in ConvertToSecurePrintJob
                    // state, whatever state was requested.
                    await ShowDeviceSelectionWindowAsync(job, DeviceSelectionState.ConvertToSecurePrintJob, excludedDeviceId, cancellationToken);
                }
                else if (availableDevices.Count == 1 && !universalOutputQueueIppConfiguration.IsSelectionWindowAlwaysShown)
                {
                    // Chosen without asking and not remembered; if the only entry is the null
                    // secure-print entry, this yields a secure-print selection.
                    lastSelectedPrinter = new SelectedPrinter(availableDevices[0]);
                }
                else
                {
                    await ShowDeviceSelectionWindowAsync(job, state, excludedDeviceId, cancellationToken);
                }

                // Null here means the user cancelled; a non-null SelectedPrinter with a null
                // Printer means secure print.
                return lastSelectedPrinter;
            }
            catch (InvalidIppConfigurationException e)
            {
                logger.Error(e, $"Processing of the job {job?.Id?.Value} failed due to invalid IPP configuration.");
                dialogs.ShowAlert(UniFlowOnlineSubmissionService.Title, UniFlowOnlineSubmissionService.InvalidIppConfiguration);
                return null;
            }
        }

        /// <summary>
        /// Both state checks below only log; the answer is applied anyway.
        /// </summary>
        public void PrinterSelectionWindowCallback(DeviceSelectionAction action, JobId jobId, IIppPrinter printer, TimeSpan? timeToRememberChoice)
        {
            if (!isWindowShowing)
            {
                logger.Error("Unexpected state: Program execution resumed while waiting for user interaction.");
            }

            if (jobId != job.Id)
            {
                logger.Error("Unexpected state: Current Job Id changed while waiting for user interaction.");
            }

            try
            {
                switch (action)
                {
                    case DeviceSelectionAction.Cancel:
                        lastSelectedPrinter = null;
                        break;
                    case DeviceSelectionAction.DirectPrint:
                        lastSelectedPrinter = new SelectedPrinter(printer);
                        // A null timeToRememberChoice clears any remembered choice instead of
                        // keeping it.
                        SetRememberedDeviceSelection(printer, timeToRememberChoice);
                        break;
                    case DeviceSelectionAction.SecurePrint:
                        // Secure print is encoded as a selection with no printer.
                        lastSelectedPrinter = new SelectedPrinter(null);
                        SetRememberedDeviceSelection(null, timeToRememberChoice);
                        break;
                    // Continue leaves lastSelectedPrinter and the remembered choice as they were.
                    case DeviceSelectionAction.Continue:
                        break;
                    default:
                        throw new InvalidEnumArgumentException(nameof(action), (int)action, typeof(DeviceSelectionAction));
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error in PrinterSelectionWindowCallback: " + e.Message);
            }

            // If this is not reached, the wait loop keeps polling until the token is cancelled.
            isWindowShowing = false;
        }

        private IReadOnlyList<IIppPrinter> GetAvailableDevices(Guid? excludedDeviceId)
        {
            // Copied with ToList so that removing and adding entries does not touch the
            // configuration's collection.
            var devices = universalOutputQueueIppConfiguration.Printers.ToList();

            if (excludedDeviceId.HasValue)
            {
                var excludedDevice = devices.FirstOrDefault(device => device.Id == excludedDeviceId);

                if (excludedDevice != null)
                {
                    // Only the first printer with the excluded id is removed.
                    devices.Remove(excludedDevice);
                }
            }

            if (universalOutputQueueIppConfiguration.IsSecurePrintOptionEnabled)
            {
                // A null entry stands for the secure-print option.
                devices.Add(null);
            }

            return devices;
        }

        private async Task ShowDeviceSelectionWindowAsync(IJob job, DeviceSelectionState state, Guid? excludedPrinterId, CancellationToken cancellationToken)
        {
            isWindowShowing = true;
            this.job = job;

            var jobDetails = new JobDetails(job.Id, job.JobName.Value.WithoutLanguage);
            var printers = universalOutputQueueIppConfiguration.Printers;
            var supportedState = state;
            var showSecurePrint = universalOutputQueueIppConfiguration.IsSecurePrintOptionEnabled;
            var allowUserToCancel = true;
            var excludedDeviceId = excludedPrinterId;
            // This preselects the previous printer unless it is the excluded one: last A and
            // excluded A gives null, while last A and excluded B gives A.
            var selectedPrintDevice = lastSelectedPrinter?.Printer?.Id != excludedPrinterId
                ? lastSelectedPrinter?.Printer?.Id
                : null;

            JobInformation = new JobInformation(jobDetails, printers, new DeviceSelectionConfiguration(supportedState, showSecurePrint, allowUserToCancel, excludedDeviceId, selectedPrintDevice));

            // Raised with null event args after JobInformation is replaced, so handlers read the
            // new value.
            JobInformationChanged?.Invoke(this, null);

            dialogs.ShowDeviceSelectionDialog();
            while (isWindowShowing)
            {
                // On cancellation Task.Delay throws OperationCanceledException, which leaves
                // isWindowShowing true.
                await Task.Delay(100, cancellationToken);
            }
        }

        private void SetRememberedDeviceSelection(IIppPrinter device, TimeSpan? rememberDeviceTime)
        {
            // For example, a 30-minute span keeps the choice until UtcNow plus 30 minutes; a null
            // span clears it.
            rememberedDevice = rememberDeviceTime != null ? new RememberedPrinter(device, DateTime.UtcNow.Add(rememberDeviceTime.Value)) : null;
        }

        private ISelectedPrinter GetRememberedDeviceSelection()
        {
            // Remembered device not available
            if (rememberedDevice == null)
            {
                return null;
            }

            // Expired entries are dropped lazily, on the next read.
            if (rememberedDevice.RememberedUntil < DateTime.UtcNow)
            {
                rememberedDevice = null;
                return null;
            }

            // The remembered entry itself is returned as the selection.
            return rememberedDevice;
        }
    }
}
