/*
 * Fills the printer selection page with a fixed warning message about a failed send, with no link.
 */
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.PrinterSelectionTemplates
{
    public sealed class SecurePrintServerNotReachableTemplate : PrinterSelectionTemplateBase
    {
        /// <summary>
        /// The deviceSelectionInformation argument is not used, so every job gets the same title
        /// and text.
        /// </summary>
        protected override MessageConfiguration GetMessageConfiguration(IDeviceSelectionInformation deviceSelectionInformation)
        {
            return new MessageConfiguration(
                MessageConfiguration.MessageType.Warning,
                DeviceSelectionDialog.Messages.UnableToSendToUniflowOnline.Title,
                DeviceSelectionDialog.Messages.UnableToSendToUniflowOnline.Text,
                null,
                null
            );
        }
    }
}
