/*
 * Registers two script message handlers for the registration page. One passes the posted
 * authentication data string to its callback, and the other signals failure. All arguments are
 * checked for null first, and any earlier handlers with the same names are replaced.
 */
using System;
using NLog;
using FenriVo.Utility.System;
using WebKit;

namespace FenriVo.SmartClientMac.WebView;

public static class RegistrationExtensions
{
    private const string AuthenticationDataMessageHandlerName = "smartClientMacAuthenticationData";
    private const string RegistrationFailedMessageHandlerName = "smartClientMacRegistrationFailed";

    public static WKWebView HandleRegistration(
        this WKWebView webKitWebView,
        Action<string> authenticationDataHandler,
        Action registrationFailedHandler,
        ILogger logger)
    {
        webKitWebView.ThrowIfNull(nameof(webKitWebView));
        authenticationDataHandler.ThrowIfNull(nameof(authenticationDataHandler));
        registrationFailedHandler.ThrowIfNull(nameof(registrationFailedHandler));
        logger.ThrowIfNull(nameof(logger));

        // The failure callback takes no data, so its adapter discards the message body.
        return webKitWebView
            .AddOrReplaceScriptMessageHandler(
                new MessageHandler(authenticationDataHandler, logger), AuthenticationDataMessageHandlerName)
            .AddOrReplaceScriptMessageHandler(
                new MessageHandler(_ => registrationFailedHandler(), logger), RegistrationFailedMessageHandlerName);
    }
}
