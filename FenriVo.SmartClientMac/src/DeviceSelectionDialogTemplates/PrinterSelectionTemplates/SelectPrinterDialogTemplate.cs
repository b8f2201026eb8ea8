/*
 * Supplies the informational message for the plain printer selection dialog, which prompts for a
 * printer and names the job when it has a name.
 */
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.PrinterSelectionTemplates
{
    sealed class SelectPrinterDialogTemplate : PrinterSelectionTemplateBase
    {
        protected override MessageConfiguration GetMessageConfiguration(IDeviceSelectionInformation deviceSelectionInformation)
        {
            // The title is empty, so the base class uses this text as the page title. A null,
            // empty or whitespace job name selects the generic text. Otherwise the name fills the
            // placeholder format, so a job named Report shows Report in the prompt.
            return new MessageConfiguration(
                MessageConfiguration.MessageType.Info,
                string.Empty,
                string.IsNullOrWhiteSpace(deviceSelectionInformation.JobDetails.Name) ?
                    DeviceSelectionDialog.Messages.SelectPrinter.Text :
                    string.Format(DeviceSelectionDialog.Messages.SelectPrinter.TextWithPlaceholder, deviceSelectionInformation.JobDetails.Name),
                null,
                null
            );
        }
    }
}
