/*
 * Registers a script message handler under a fixed name, so a string the page posts there reaches
 * the given device selection callback. Any earlier handler with that name is replaced.
 */
using System;
using NLog;
using WebKit;

namespace FenriVo.SmartClientMac.WebView;

public static class DeviceSelectionExtensions
{
    private const string DeviceSelectionMessageHandlerName = "smartClientMacDeviceSelection";

    public static WKWebView HandleDeviceSelection(this WKWebView webKitWebView, Action<string> deviceSelectionHandler, ILogger logger)
    {
        return webKitWebView.AddOrReplaceScriptMessageHandler(
            new MessageHandler(deviceSelectionHandler, logger), DeviceSelectionMessageHandlerName);
        
    }
}
