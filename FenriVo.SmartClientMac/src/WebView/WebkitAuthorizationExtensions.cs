/*
 * Fetches an access token and makes it available to page scripts as a global variable before any
 * of the page's own code runs.
 */
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.Utility.System;
using WebKit;

namespace FenriVo.SmartClientMac.WebView;

public static class WebkitAuthorizationExtensions
{
    private const string AuthenticationInjection = """var PAGE_DATA = {BEARER: "{token}"};""";

    public static async Task<WKWebView> InjectAuthenticationAsync(this WKWebView webKitWebView, IAccessTokenSource accessTokenSource, ILogger logger, CancellationToken cancellationToken)
    {
        webKitWebView.ThrowIfNull(nameof(webKitWebView));
        accessTokenSource.ThrowIfNull(nameof(accessTokenSource));
        logger.ThrowIfNull(nameof(logger));
        
        var token = await accessTokenSource.GetAccessTokenAsync(cancellationToken);
        
        // The token is pasted into a JavaScript string literal. The script runs at document start,
        // in the main frame only, on every later page load in this web view.
        var script = new WKUserScript(new NSString(AuthenticationInjection.Replace("{token}", token)), WKUserScriptInjectionTime.AtDocumentStart, true);

        webKitWebView.Configuration.UserContentController.AddUserScript(script);

        return webKitWebView;
    }
}
