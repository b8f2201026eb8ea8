/*
 * Supplies the informational message for the printer selection dialog shown when the selected
 * printer is locked.
 */
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.PrinterSelectionTemplates
{
    sealed class SelectedPrinterIsLockedTemplate : PrinterSelectionTemplateBase
    {
        protected override MessageConfiguration GetMessageConfiguration(IDeviceSelectionInformation deviceSelectionInformation)
        {
            // The title states that the printer is locked, while the body reuses the
            // select-printer prompt from SelectPrinterDialogTemplate. The job name is inserted
            // only when it is not null, empty or whitespace.
            return new MessageConfiguration(
                MessageConfiguration.MessageType.Info,
                DeviceSelectionDialog.Messages.SelectedPrinterIsLocked.Title,
                string.IsNullOrWhiteSpace(deviceSelectionInformation.JobDetails.Name) ?
                    DeviceSelectionDialog.Messages.SelectPrinter.Text :
                    string.Format(DeviceSelectionDialog.Messages.SelectPrinter.TextWithPlaceholder, deviceSelectionInformation.JobDetails.Name),
                null,
                null
            );
        }
    }
}
