/*
 * Installs a navigation delegate on a web view that logs navigation outcomes and runs optional
 * callbacks. HandleNavigation creates the delegate, lets the caller configure it through the
 * builder interface, and then assigns it, so the callbacks are in place before any navigation
 * event. Either kind of failure runs the offline action, and a finished navigation runs the finish
 * action. Exceptions from the callbacks are logged and swallowed.
 */
using System;
using Foundation;
using NLog;
using FenriVo.Utility.System;
using WebKit;

namespace FenriVo.SmartClientMac.WebView;

public static class NavigationHandlerExtensions
{
    public static WKWebView HandleNavigation(
        this WKWebView webKitWebView,
        NSObject owner,
        Action<INavigationHandlerBuilder> handlerBuilder,
        ILogger logger)
    {
        webKitWebView.ThrowIfNull(nameof(webKitWebView));
        owner.ThrowIfNull(nameof(owner));
        handlerBuilder.ThrowIfNull(nameof(handlerBuilder));
        logger.ThrowIfNull(nameof(logger));

        var navigationHandler = new NavigationHandler(owner, logger);
        
        // Runs synchronously, before the delegate is attached. Actions set later through a kept
        // builder reference would still apply, because the builder and the delegate are the same
        // object.
        handlerBuilder(navigationHandler);
        
        webKitWebView.NavigationDelegate = navigationHandler;
        
        return webKitWebView;
    }

    private class NavigationHandler : WKNavigationDelegate, INavigationHandlerBuilder
    {
        private readonly NSObject owner;
        /// <summary>
        /// Null unless set through the builder; a null action means the matching event is only
        /// logged.
        /// </summary>
        private Action offlineAction;
        private Action finishAction;
        private readonly ILogger logger;

        public NavigationHandler(NSObject owner, ILogger logger)
        {
            this.owner = owner;
            this.logger = logger;
        }
        
        /// <summary>
        /// Called when a committed navigation fails. The proxy branch differs from the other only
        /// in its log text, and both go on to the offline action, which LocationSelectionController
        /// uses to show a static offline page.
        /// </summary>
        public override void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
            try
            {
                // HACK: Workaround for WKWebView bug where asking for proxy authentication when in captive portal does not give cancel options. https://github.com/ebf/captiveKit/issues/32
                if (error.Domain == "kCFErrorDomainCFNetwork" && error.Code == 311)
                {
                    this.logger.Error($"Invoked DidFailNavigation in {owner.GetType().Name} due to a web proxy error. URL: {webView.Url?.AbsoluteString ?? "(null)"}, ErrorDomain: {error.Domain}, ErrorCode: {error.Code}, Description: {error.Description}");
                }
                else
                {
                    this.logger.Error($"Invoked DidFailNavigation in {owner.GetType().Name}. URL: {webView.Url?.AbsoluteString ?? "(null)"}, ErrorDomain: {error.Domain}, ErrorCode: {error.Code}, Description: {error.Description}");
                }
                
                this.offlineAction?.Invoke();
            }
            catch (Exception e)
            {
                this.logger.Warn(e, "Error executing offlineAction: " + e.Message);
            }
        }
        
        /// <summary>
        /// Same handling for failures that happen before the page starts to load, so both kinds of
        /// failure lead to the same offline action.
        /// </summary>
        public override void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
            try
            {
                // HACK: Workaround for WKWebView bug where asking for proxy authentication when in captive portal does not give cancel options. https://github.com/ebf/captiveKit/issues/32
                if (error.Domain == "kCFErrorDomainCFNetwork" && error.Code == 311)
                {
                    this.logger.Error($"Invoked DidFailProvisionalNavigation in {owner.GetType().Name} due to a web proxy error. URL: {webView.Url?.AbsoluteString ?? "(null)"}, ErrorDomain: {error.Domain}, ErrorCode: {error.Code}, Description: {error.Description}");
                }
                else
                {
                    this.logger.Error($"Invoked DidFailProvisionalNavigation in {owner.GetType().Name}. URL: {webView.Url?.AbsoluteString ?? "(null)"}, ErrorDomain: {error.Domain}, ErrorCode: {error.Code}, Description: {error.Description}");
                }
                
                this.offlineAction?.Invoke();
            }
            catch (Exception e)
            {
                this.logger.Warn(e, "Error executing offlineAction: " + e.Message);
            }
        }

        /// <summary>
        /// Logs the loaded URL at Debug level and runs the finish action if one was set.
        /// </summary>
        public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
            try
            {
                this.logger.Debug($"Invoked DidFinishNavigation in {owner.GetType().Name}. URL: {webView.Url?.AbsoluteString ?? "(null)"}.");
                
                this.finishAction?.Invoke();
            }
            catch (Exception e)
            {
                this.logger.Warn(e, "Error executing finishAction: " + e.Message);
            }
        }

        /// <summary>
        /// Returns this so calls can be chained; calling it again replaces the earlier action.
        /// </summary>
        public INavigationHandlerBuilder SetOfflineAction(Action action)
        {
            this.offlineAction = action;

            return this;
        }

        public INavigationHandlerBuilder SetFinishAction(Action action)
        {
            this.finishAction = action;

            return this;
        }
    }
}
