/*
 * Immutable description of a confirm/cancel dialog that Json.Net serializes with short property
 * names such as msg and confirmBtn. Header and message are required and rejected when null; the
 * input element and both button labels are optional.
 */
using Newtonsoft.Json;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.WebView.Serialization;

public sealed class ConfirmCancelDialogConfiguration
{
    public ConfirmCancelDialogConfiguration(
        HeaderConfiguration header,
        MessageConfiguration message,
        InputElementConfiguration inputElement = null,
        string confirmButtonLabel = null,
        string cancelButtonLabel = null)
    {
        header.ThrowIfNull(nameof(header));
        message.ThrowIfNull(nameof(message));

        this.HeaderConfiguration = header;
        this.MessageConfiguration = message;
        this.InputElementConfiguration = inputElement;
        // A button object is created only when a label is given, so a null label leaves the button
        // property null.
        this.Confirm = confirmButtonLabel == null ? null : new ButtonConfiguration(confirmButtonLabel);
        this.Cancel = cancelButtonLabel == null ? null : new ButtonConfiguration(cancelButtonLabel);
    }

    [JsonProperty("header")]
    public HeaderConfiguration HeaderConfiguration { get; }

    [JsonProperty("msg")]
    public MessageConfiguration MessageConfiguration { get; }

    [JsonProperty("inputEl")]
    public InputElementConfiguration InputElementConfiguration { get; }

    [JsonProperty("confirmBtn")]
    public ButtonConfiguration Confirm { get; }

    [JsonProperty("cancelBtn")]
    public ButtonConfiguration Cancel { get; }

    /// <summary>
    /// Wraps a button label as an object with a text property; the label must not be null.
    /// </summary>
    public sealed class ButtonConfiguration
    {
        public ButtonConfiguration(string text)
        {
            text.ThrowIfNull(nameof(text));

            this.Text = text;
        }

        [JsonProperty("text")]
        public string Text { get; }
    }
}
