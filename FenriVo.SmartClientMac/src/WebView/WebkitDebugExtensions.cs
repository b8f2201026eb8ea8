using System.Diagnostics;
using Foundation;
using NLog;
using FenriVo.Utility.System;
using WebKit;

namespace FenriVo.SmartClientMac.WebView;

internal static class WebkitDebugExtensions
{
    public static WKWebView AddDebugger(this WKWebView webKitWebView, ILogger logger)
    {
        webKitWebView.ThrowIfNull(nameof(webKitWebView));
        logger.ThrowIfNull(nameof(logger));

#if DEBUG
        AddDebuggerInternal(webKitWebView, logger);
#endif

        return webKitWebView;
    }

    [Conditional("DEBUG")]
    private static void AddDebuggerInternal(WKWebView webKitWebView, ILogger logger)
    {
        webKitWebView.Configuration.Preferences.SetValueForKey(new NSNumber(1), new NSString("developerExtrasEnabled"));
    }
}
