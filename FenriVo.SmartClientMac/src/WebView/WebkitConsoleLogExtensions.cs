/*
 * Forwards the page's console output and uncaught script errors into the application log. Two
 * script message handlers are registered first. A script is then evaluated that replaces the
 * page's console object and sets window.onerror, so that each call posts to one of them. log,
 * warn, info and debug go to the Trace-level handler; error, exception and uncaught errors go to
 * the Error-level handler.
 */
using Foundation;
using JetBrains.Annotations;
using NLog;
using FenriVo.Utility.System;
using WebKit;
using ILogger = NLog.ILogger;

namespace FenriVo.SmartClientMac.WebView;

public static class WebkitConsoleLogExtensions
{
    public static WKWebView AddConsoleLog([NotNull] this WKWebView webKitWebView, ILogger logger)
    {
        webKitWebView.ThrowIfNull(nameof(webKitWebView));
        logger.ThrowIfNull(nameof(logger));

        var jsGenericConsoleLog = new JsGenericConsoleLog(logger, LogLevel.Trace, "JS console.log: ");
        var jsConsoleLogExceptionHandler =
            new JsGenericConsoleLog(logger, LogLevel.Error, "JS console.error: ");

        webKitWebView
            .AddOrReplaceScriptMessageHandler(
                jsGenericConsoleLog,
                JsGenericConsoleLog.ConsoleLogMessageHandlerName)
            .AddOrReplaceScriptMessageHandler(
                jsConsoleLogExceptionHandler,
                JsGenericConsoleLog.ConsoleErrorMessageHandlerName);

        // Evaluated once against the document loaded at this moment, not added as a user script. A
        // failure is only logged, and the web view is still returned.
        webKitWebView.EvaluateJavaScript(
            new NSString(JsGenericConsoleLog.JsInstallLoggingErrorHandling),
            (NSObject result, NSError error) =>
            {
                if (error != null)
                {
                    logger.Error($"installation of console, error handling gave error: {error}");
                }
            });
        
        return webKitWebView;
    }

    private class JsGenericConsoleLog : WKScriptMessageHandler
    {
        /// <summary>
        /// These names must match the messageHandlers names used in the script below, or posts from
        /// the page would reach no handler.
        /// </summary>
        internal const string ConsoleLogMessageHandlerName = "consoleLog";
        internal const string ConsoleErrorMessageHandlerName = "consoleError";
        internal const string JsInstallLoggingErrorHandling = """var console = {log: function(msg){window.webkit.messageHandlers.consoleLog.postMessage(msg)},warn: function(msg){window.webkit.messageHandlers.consoleLog.postMessage(msg)},info: function(msg){window.webkit.messageHandlers.consoleLog.postMessage(msg)},debug: function(msg){window.webkit.messageHandlers.consoleLog.postMessage(msg)},error: function(msg){window.webkit.messageHandlers.consoleError.postMessage(msg)},exception: function(msg){window.webkit.messageHandlers.consoleError.postMessage(msg)}};(function(){window.onerror = (errorMsg, url, line, column, error)   => { window.webkit.messageHandlers.consoleError.postMessage('errorMsg: ' + errorMsg + ' url: ' + url + ' line: ' + line + ' column: ' + column + ' error: ' + error); }})();""";
        private readonly ILogger logger;
        private readonly LogLevel logLevel;
        private readonly string prefix;

        public JsGenericConsoleLog([NotNull] ILogger logger, LogLevel logLevel, [CanBeNull] string prefix)
        {
            this.logger = logger;
            this.logLevel = logLevel;
            this.prefix = prefix;
        }

        public override void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
        {
            // Example: console.error('x') logs "JS console.error: x" at Error level. A null body
            // logs the prefix alone, and a null prefix is treated as empty by string
            // concatenation.
            this.logger.Log(this.logLevel, this.prefix + message.Body?.ToString());
        }
    }
}
