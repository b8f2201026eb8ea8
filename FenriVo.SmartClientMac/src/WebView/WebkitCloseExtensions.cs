/*
 * Routes the three ways a web-hosted window can be asked to close into the caller's callbacks. The
 * native window delegate asks handleShouldClose and, once the window closes, calls
 * handleWillClose. A script calling window.close triggers the UI delegate, and the page can also
 * post to a named message handler. These last two routes call only handleShouldClose and ignore
 * its result. Every delegate logs callback exceptions instead of letting them escape.
 */
using System;
using AppKit;
using Foundation;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.Utility.System;
using WebKit;

namespace FenriVo.SmartClientMac.WebView;

public static class WebkitCloseExtensions
{
    private const string WindowCloseMessageHandlerName = "smartClientMacWindowClose";

    public static WKWebView HandleClose(this WKWebView webKitWebView, NSView view, Func<bool> handleShouldClose, Action handleWillClose, ILogger logger)
    {
        webKitWebView.ThrowIfNull(nameof(webKitWebView));
        view.ThrowIfNull(nameof(view));
        handleShouldClose.ThrowIfNull(nameof(handleShouldClose));
        handleWillClose.ThrowIfNull(nameof(handleWillClose));
        logger.ThrowIfNull(nameof(logger));

        // Replaces any delegate the window already had. view.Window must already be set, because
        // it is dereferenced here.
        view.Window.Delegate = new SmartClientWindowDelegate(handleShouldClose, handleWillClose, logger);
        webKitWebView.UIDelegate = new SmartClientWebKitUIDelegate(handleShouldClose, logger);

        var windowCloseMessageHandler = new JsWindowClose(handleShouldClose, logger);

        return webKitWebView.AddOrReplaceScriptMessageHandler(windowCloseMessageHandler, WindowCloseMessageHandlerName);
    }
    
    private class SmartClientWindowDelegate : NSWindowDelegate
    {
        private readonly Func<bool> shouldCloseFunc;
        private readonly Action willCloseAction;
        private readonly ILogger logger;

        public SmartClientWindowDelegate(Func<bool> shouldCloseFunc, Action willCloseAction, ILogger logger)
        {
            this.shouldCloseFunc = shouldCloseFunc;
            this.willCloseAction = willCloseAction;
            this.logger = logger;
        }

        /// <summary>
        /// Returning false keeps the window open; if the callback fails, this returns true so the
        /// window still closes.
        /// </summary>
        public override bool WindowShouldClose(NSObject sender)
        {
            try
            {
                this.logger.Trace("received call for windowShouldClose via native window");
                
                return this.shouldCloseFunc();
            }
            catch (Exception ex)
            {
                this.logger.Warn(ex, "Error executing shouldCloseFunc: " + ex.Message);
                return true;
            }
        }

        /// <summary>
        /// Runs on each close of the window, including a close that handleShouldClose starts
        /// itself, so the will-close callback also follows the script-started routes.
        /// </summary>
        public override void WillClose(NSNotification notification)
        {
            try
            {
                this.logger.Trace("received call for windowWillClose via native window");
                
                this.willCloseAction();
            }
            catch (Exception e)
            {
                this.logger.Warn(e, "Error executing willCloseAction: " + e.Message);
            }
        }
    }
    
    private class SmartClientWebKitUIDelegate : WKUIDelegate
    {
        private readonly Func<bool> closeFunc;
        private readonly ILogger logger;

        public SmartClientWebKitUIDelegate(Func<bool> closeFunc, ILogger logger)
        {
            this.closeFunc = closeFunc;
            this.logger = logger;
        }

        /// <summary>
        /// The bool result is ignored; only the side effect of handleShouldClose matters here.
        /// </summary>
        public override void DidClose(WKWebView webView)
        {
            try
            {
                this.logger.Trace("intercepting 'webViewDidClose' event");
                
                this.closeFunc();
            }
            catch (Exception ex)
            {
                this.logger.Warn(ex, "Error executing closeFunc: " + ex.Message);
            }
        }
    }
    
    /// <summary>
    /// Handler behind the named message. Whatever the page posts is ignored; only the arrival of a
    /// message counts.
    /// </summary>
    private class JsWindowClose : WKScriptMessageHandler
    {
        private readonly Func<bool> closeFunc;
        private readonly ILogger logger;

        public JsWindowClose(Func<bool> closeFunc, ILogger logger)
        {
            this.closeFunc = closeFunc;
            this.logger = logger;
        }

        public override void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
        {
            try
            {
                this.logger.Trace("intercepted custom window close event via message handler");
                this.closeFunc(); // Discard return value since it is not relevant in JS context.
            }
            catch (Exception e)
            {
                this.logger.Warn(e, "Error executing closeFunc: " + e.Message);
            }
        }
    }
}
