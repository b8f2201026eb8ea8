namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

using System.Text;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.SmartClientMac.WebView.Serialization;

/// <summary>
/// Base of the message windows: fills messagewindow.html with the dialog configuration that each
/// subclass supplies.
/// </summary>
public abstract class MessageTemplateBase : DeviceSelectionDialogTemplateBase
{
    /// <summary>
    /// The logo shown in the message header, as a data URI (a blank placeholder image).
    /// </summary>
    protected const string UfoLogoDataUri = "data:image/gif;base64,R0lGODlhAQABAAAAACH5BAEKAAEALAAAAAABAAEAAAICTAEAOw==";

    protected override string TemplateFileName => "messagewindow.html";

    protected abstract ConfirmCancelDialogConfiguration GetMessageConfiguration();

    protected override string GetHtmlContent(IDeviceSelectionInformation deviceSelectionInformation, StringBuilder templateContent)
    {
        ConfirmCancelDialogConfiguration configuration = this.GetMessageConfiguration();
        return templateContent
            .Replace("{Var:MSG_TITLE}", System.Net.WebUtility.HtmlEncode(configuration.MessageConfiguration.Title))
            .Replace("{Var:MSG_CFG}", JsonConvert.SerializeObject(configuration, this.JsonSerializerSettings))
            .ToString();
    }
}
