/*
 * Registers the location selection callback as a script message handler under a fixed name,
 * replacing any earlier handler with that name. LocationSelectionController passes
 * SelectLocationAndClose here.
 */
using System;
using NLog;
using WebKit;

namespace FenriVo.SmartClientMac.WebView;

public static class LocationSelectionExtensions
{
    private const string LocationSelectionMessageHandlerName = "smartClientMacLocationSelection";

    public static WKWebView HandleLocationSelection(
        this WKWebView webKitWebView,
        Action<string> locationSelectionHandler,
        ILogger logger)
    {
        return webKitWebView.AddOrReplaceScriptMessageHandler(
            new MessageHandler(locationSelectionHandler, logger), LocationSelectionMessageHandlerName);
    }
}
