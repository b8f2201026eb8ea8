/*
 * Shared base for the printer selection dialogs: it fills the printerselection.html template by
 * replacing {Var:...} placeholders. The values are a JSON list of the selectable printers, a JSON
 * message configuration, the selection parameters and localized strings. Subclasses choose only
 * the message shown with the list, by overriding GetMessageConfiguration, which GetHtmlContent
 * calls once per render. Values go into the template as JSON, as quoted strings, as lowercase
 * booleans or as HTML-encoded text, depending on the placeholder.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using FenriVo.Utility.System;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClientMac.WebView.Serialization;
using static FenriVo.SmartClient.Shared.Resources;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection.Internal;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.PrinterSelectionTemplates
{
    public abstract class PrinterSelectionTemplateBase : DeviceSelectionDialogTemplateBase
    {
        /// <summary>
        /// Subclass hook that gives the message type, title, text and optional link. Its Title also
        /// becomes the page title, and when Title is null or empty its Description is used instead.
        /// </summary>
        protected abstract MessageConfiguration GetMessageConfiguration(IDeviceSelectionInformation deviceSelectionInformation);

        protected override string TemplateFileName => "printerselection.html";

        protected override string GetHtmlContent(IDeviceSelectionInformation deviceSelectionInformation, StringBuilder template)
        {
            // Each selectable printer is copied into the web-view Printer shape with Description
            // forced to empty, and the list is serialized with the shared JSON settings. An empty
            // selection yields the JSON array [].
            var printerListJson = JsonConvert.SerializeObject(
                deviceSelectionInformation.SelectablePrinters
                    .Select(printer => new WebView.Serialization.Printer
                    {
                        Id = printer.Id,
                        Name = printer.Name,
                        Description = string.Empty,
                        Model = printer.Model,
                        Vendor = printer.Vendor,
                        SerialNumber = printer.SerialNumber,
                        Location = printer.Location,
                        IpAddress = printer.IpAddress,
                    })
                    .ToList(),
                JsonSerializerSettings);
            var messageConfig = GetMessageConfiguration(deviceSelectionInformation);
            var messageConfigJson = JsonConvert.SerializeObject(messageConfig, JsonSerializerSettings);

            // Parameters must be a DeviceSelectionParameters, because the chain below reads its
            // members directly without checking the cast result.
            var inputParameters = deviceSelectionInformation.Parameters as DeviceSelectionParameters;

            // StringBuilder.Replace changes the passed template in place, and the final ToString
            // returns the filled page. Printer IDs are wrapped in double quotes around the
            // ToHyphenatedString result, so an absent excluded ID gives "". Booleans become
            // lowercase true or false. Only the page title, the remember-choice text and the
            // duration options are HTML-encoded. The cancel label, the secure print and last-used
            // strings and the JSON go in as they are.
            return template
                .Replace("{Var:PRINTER_LIST}", printerListJson)
                .Replace("{Var:EXCLUDE_PRINTERID}", "\"" + (inputParameters.ExcludedPrinterId?.ToHyphenatedString() ?? string.Empty) + "\"")
                .Replace("{Var:RECENT_PRINTERID}", "\"" + (inputParameters.RecentSelectedPrinterId?.ToHyphenatedString() ?? string.Empty) + "\"")
                .Replace("{Var:MSG_TITLE}", System.Net.WebUtility.HtmlEncode(string.IsNullOrEmpty(messageConfig.Title) ? messageConfig.Description : messageConfig.Title))
                .Replace("{Var:MSG_CFG}", messageConfigJson)
                .Replace("{Var:CANCEL_BUTTON}", ButtonLabel.Cancel)
                .Replace("{Var:SHOW_SECUREPRINT}", inputParameters.AddSecurePrint.ToString().ToLower())
                .Replace("{Var:ALLOW_REMEMBERSELECTION}", inputParameters.AllowRememberSelection.ToString().ToLower())

                .Replace("{Var:STRING_LAST_USED_PRINTER}", Content.LastUsedPrinter)
                .Replace("{Var:STRING_SECURE_PRINT_TITLE}", Content.SecurePrintOptionTitle)
                .Replace("{Var:STRING_SECURE_PRINT_DESCRIPTION}", Content.SecurePrintOptionDescription)
                .Replace("{Var:STRING_REMEMBER_CHOICE}", System.Net.WebUtility.HtmlEncode(Content.RememberChoice))
                .Replace("{Var:STRING_SELECT_OPTION_NEVER}", System.Net.WebUtility.HtmlEncode(Content.OptionNever))
                .Replace("{Var:STRING_SELECT_OPTION_1_MINUTE}", System.Net.WebUtility.HtmlEncode(Content.Option1Minute))
                .Replace("{Var:STRING_SELECT_OPTION_5_MINUTES}", System.Net.WebUtility.HtmlEncode(Content.Option5Minutes))
                .Replace("{Var:STRING_SELECT_OPTION_15_MINUTES}", System.Net.WebUtility.HtmlEncode(Content.Option15Minutes))
                .Replace("{Var:STRING_SELECT_OPTION_30_MINUTES}", System.Net.WebUtility.HtmlEncode(Content.Option30Minutes))
                .Replace("{Var:STRING_SELECT_OPTION_60_MINUTES}", System.Net.WebUtility.HtmlEncode(Content.Option60Minutes))
                .Replace("{Var:STRING_SELECT_OPTION_4_HOURS}", System.Net.WebUtility.HtmlEncode(Content.Option4Hours))
                .Replace("{Var:STRING_SELECT_OPTION_12_HOURS}", System.Net.WebUtility.HtmlEncode(Content.Option12Hours))
                    .ToString();
        }
    }
}
