/*
 * Builds the error dialog for a print job that could not be processed because the emergency
 * printer is unreachable. It offers retry or cancel and a help link taken from the injected
 * resource catalog.
 */
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.WebView.Serialization;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates
{
    sealed class EmergencyPrinterUnreachableMessageTemplate : MessageTemplateBase
    {
        /// <summary>
        /// Only read through ?., so passing a null catalog is allowed and only removes the help
        /// link's URL.
        /// </summary>
        private readonly IResourceCatalog catalog;

        public EmergencyPrinterUnreachableMessageTemplate(IResourceCatalog catalog)
        {
            this.catalog = catalog;
        }

        protected override ConfirmCancelDialogConfiguration GetMessageConfiguration()
        {
            // With a null catalog the link URL becomes null while the link text stays set. The
            // title is shared with other processing failures, and the link text comes from the
            // delayed-secure-print message.
            return new ConfirmCancelDialogConfiguration(
                new HeaderConfiguration(UfoLogoDataUri),
                new MessageConfiguration(
                    MessageConfiguration.MessageType.Error,
                    DeviceSelectionDialog.Messages.UnableToProcessPrintJob.Title,
                    DeviceSelectionDialog.Messages.EmergencyPrinterUnreachable.Text,
                    catalog?.OfflineModeHelpLink,
                    DeviceSelectionDialog.Messages.SecurePrintJobDelayed.LinkText
                ),
                null,
                DeviceSelectionDialog.ButtonLabel.Retry,
                DeviceSelectionDialog.ButtonLabel.Cancel
            );
        }
    }
}
