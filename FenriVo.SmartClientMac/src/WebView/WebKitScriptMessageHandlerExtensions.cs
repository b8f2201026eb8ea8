using WebKit;
using JetBrains.Annotations;

namespace FenriVo.SmartClientMac.WebView;

public static class WebKitScriptMessageHandlerExtensions
{

    /// <summary>
    /// Because the system keeps internal reference to this handler, several handlers with the name will be fired at dispose. In worst case we will have memory problems if the window are causing heavy amounts of new instances of window.
    /// Try to remove before adding in order to prevent unexpected errors.
    /// </summary>
    /// <param name="webKitWebView"></param>
    /// <param name="scriptMessageHandler"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static WKWebView AddOrReplaceScriptMessageHandler(
        [NotNull] this WKWebView webKitWebView, [NotNull] IWKScriptMessageHandler scriptMessageHandler, string name)
    {
        // Removing first keeps each name bound to one handler, so repeated setup never piles up
        // handlers.
        webKitWebView.Configuration.UserContentController.RemoveScriptMessageHandler(name);
        webKitWebView.Configuration.UserContentController.AddScriptMessageHandler(scriptMessageHandler, name);
        
        return webKitWebView;
    }
}
