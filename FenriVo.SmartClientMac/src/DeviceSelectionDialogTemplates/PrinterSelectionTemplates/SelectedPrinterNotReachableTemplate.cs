/*
 * Supplies the message for the printer selection dialog shown when the selected printer cannot be
 * reached. It is the only printer selection template here that uses the Error message type.
 */
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.PrinterSelectionTemplates
{
    sealed class SelectedPrinterNotReachableTemplate : PrinterSelectionTemplateBase
    {
        protected override MessageConfiguration GetMessageConfiguration(IDeviceSelectionInformation deviceSelectionInformation)
        {
            // Title and body both come from the unable-to-send-to-printer strings. The job name
            // fills the placeholder variant only when it contains characters other than
            // whitespace.
            return new MessageConfiguration(
                MessageConfiguration.MessageType.Error,
                DeviceSelectionDialog.Messages.UnableToSendToPrinter.Title,
                string.IsNullOrWhiteSpace(deviceSelectionInformation.JobDetails.Name) ?
                    DeviceSelectionDialog.Messages.UnableToSendToPrinter.Text :
                    string.Format(DeviceSelectionDialog.Messages.UnableToSendToPrinter.TextWithPlaceholder, deviceSelectionInformation.JobDetails.Name),
                null,
                null
            );
        }
    }
}
