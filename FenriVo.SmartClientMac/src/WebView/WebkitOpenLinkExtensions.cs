/*
 * Lets the page ask for a URL to be opened in the system browser through a named script message
 * handler. Invalid input throws, and MessageHandler logs that exception as a warning.
 */
using System;
using NLog;
using FenriVo.Utility.System;
using WebKit;
using System.Diagnostics;
using JetBrains.Annotations;

namespace FenriVo.SmartClientMac.WebView;

public static class WebkitOpenLinkExtensions
{
    private const string SystemBrowserMessageHandlerName = "smartClientMacOpenInSystemBrowser";

    public static WKWebView AddOpenLinkInExternalBrowser([NotNull] this WKWebView webKitWebView, [NotNull] ILogger logger)
    {
        webKitWebView.ThrowIfNull(nameof(webKitWebView));
        logger.ThrowIfNull(nameof(logger));

        return webKitWebView.AddOrReplaceScriptMessageHandler(
            new MessageHandler(HandleOpenSystemBrowser, logger),
            SystemBrowserMessageHandlerName);
    }

    private static void HandleOpenSystemBrowser(string url)
    {
        // Throws for a null or malformed string before the scheme check. That check then rejects,
        // for example, a file or mailto URL, while http and https URLs pass.
        var uri = new Uri(url);
        
        // No risk in case startInfo is not a valid web url
        if (!uri.IsAbsoluteUri
            || !uri.Scheme.StartsWith("http"))
        {
            throw new ArgumentException("Invalid uri");
        }
        
        try
        {
            Process.Start(url);
        }
        catch
        {
            // Fallback if the direct start fails: runs the open command with the URL as its single
            // argument.
            var startInfo = new ProcessStartInfo("open");
            startInfo.ArgumentList.Add(url);
            Process.Start(startInfo);
        }
    }
}
