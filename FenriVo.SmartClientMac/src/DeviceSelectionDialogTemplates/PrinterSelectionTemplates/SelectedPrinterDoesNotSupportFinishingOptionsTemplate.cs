/*
 * Supplies the informational message for the printer selection dialog shown when the selected
 * printer does not support the job's finishing options, under its own title.
 */
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.PrinterSelectionTemplates
{
    sealed class SelectedPrinterDoesNotSupportFinishingOptionsTemplate : PrinterSelectionTemplateBase
    {
        protected override MessageConfiguration GetMessageConfiguration(IDeviceSelectionInformation deviceSelectionInformation)
        {
            // The body reuses the unable-to-send-to-printer strings, the same ones the
            // not-reachable template shows. A null, empty or whitespace job name selects the
            // variant without the name placeholder.
            return new MessageConfiguration(
                MessageConfiguration.MessageType.Info,
                DeviceSelectionDialog.Messages.SelectedPrinterDoesNotSupportFinishingOptions.Title,
                string.IsNullOrWhiteSpace(deviceSelectionInformation.JobDetails.Name) ?
                    DeviceSelectionDialog.Messages.UnableToSendToPrinter.Text :
                    string.Format(DeviceSelectionDialog.Messages.UnableToSendToPrinter.TextWithPlaceholder, deviceSelectionInformation.JobDetails.Name),
                null,
                null
            );
        }
    }
}
