/*
 * Lets the user answer a device selection request. It mirrors the selection service's current job
 * information and collects the chosen action, device id and how long to remember the choice. On
 * SelectCommand it passes these back through PrinterSelectionWindowCallback together with the
 * job's id. Whenever the service raises JobInformationChanged, the job value is replaced and the
 * device id and remember time are cleared, so they do not carry over from one job to the next;
 * Action is not reset.
 */
namespace FenriVo.SmartClient.ViewModel.Implementation
{
    using System;
    using System.Linq;
    using Data.Configuration.Abstraction;
    using Infrastructure.System;
    using Logic.Abstraction;
    using Logic.Abstraction.IppJob;
    using Logic.Immutable;
    using FenriVo.ViewModel.ComponentModel;
    using FenriVo.ViewModel.Input;

    internal sealed class DeviceSelectionViewModel : Abstraction.IDeviceSelectionViewModel
    {
        private readonly IDeviceSelectionService deviceSelectionService;

        public DeviceSelectionViewModel(IDeviceSelectionService deviceSelectionService)
        {
            // A null service is rejected here, before it is stored or any event handler is
            // attached to it.
            deviceSelectionService.ThrowIfNull(nameof(deviceSelectionService));

            this.deviceSelectionService = deviceSelectionService;
            InitCallbackParameters();
            JobInformation = new Value<IJobInformation>(deviceSelectionService.JobInformation);

            // The new job is published first and the selection fields are reset afterwards, so
            // both happen for every change the service reports.
            this.deviceSelectionService.JobInformationChanged += (sender, args) =>
                                                                 {
                                                                     JobInformation.Value = this.deviceSelectionService.JobInformation;
                                                                     InitCallbackParameters();
                                                                 };

            SelectCommand = new Command(ExecuteSelectAsync);
        }

        private void InitCallbackParameters()
        {
            SelectedDeviceId = Guid.Empty;
            TimeToRememberChoice = null;
        }

        public IValue<IJobInformation> JobInformation { get; }

        public DeviceSelectionAction Action { get; set; }

        public Guid SelectedDeviceId { get; set; }

        public TimeSpan? TimeToRememberChoice { get; set; }

        public Command SelectCommand { get; }
        
        /// <summary>
        /// Contains no await, so the whole body runs before the command returns. For DirectPrint
        /// the printer is looked up by SelectedDeviceId in the current job's IppPrinters, and First
        /// throws if none matches, for example while the id is still Guid.Empty after a reset.
        /// Every other action sends a null printer to the callback.
        /// </summary>
        private async void ExecuteSelectAsync(object obj)
        {
            IIppPrinter printer;
            switch (Action)
            {
                case DeviceSelectionAction.DirectPrint:
                    {
                        printer = JobInformation.Value.IppPrinters.First(p => p.Id == SelectedDeviceId);
                        break;
                    }
                default:
                    {
                        printer = null;
                        break;
                    }
            }
            deviceSelectionService.PrinterSelectionWindowCallback(
                Action, 
                JobInformation.Value.Details.Id,
                printer, 
                TimeToRememberChoice);
        }
    }
}
