/*
 * Reacts to WebKit navigation failures by logging the error and running the supplied offline
 * action. The Export attributes bind each method to its Objective-C selector so WebKit calls it as
 * the navigation delegate. Both failure paths behave the same apart from the method named in the
 * log, and the owner object is used only for its type name in messages.
 */
using System;
using Foundation;
using NLog;
using WebKit;

namespace FenriVo.SmartClientMac.WebView
{
	internal class NavigationHandler : NSObject, IWKNavigationDelegate
	{
		private readonly NSObject owner;
		private readonly Action   offlineAction;
		private readonly ILogger  logger;

		public NavigationHandler(NSObject owner, Action offlineAction, ILogger logger)
		{
			this.owner         = owner;
			this.offlineAction = offlineAction;
			this.logger        = logger;
		}

		[Export("webView:didFailNavigation:withError:")]
		public virtual void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
		{
			// This domain and code pair only changes the log wording; the offline action runs on
			// every failure.
			if (error.Domain == "kCFErrorDomainCFNetwork" && error.Code == 311) {
				logger.Error($"Invoked DidFailNavigation in {owner.GetType().Name} due to a web proxy error. URL: {webView.Url?.AbsoluteString ?? "(null)"}, " +
				             $"ErrorDomain: {error.Domain}, ErrorCode: {(int) error.Code}, Description: {error.Description}");
			} else {
				logger.Error($"Invoked DidFailNavigation in {owner.GetType().Name}. URL: {webView.Url?.AbsoluteString ?? "(null)"}, ErrorDomain: {error.Domain}, " +
				             $"ErrorCode: {(int) error.Code}, Description: {error.Description}");
			}

			// Runs after logging whatever the error, so the offline state is entered even for
			// proxy failures.
			offlineAction();
		}

		[Export("webView:didFailProvisionalNavigation:withError:")]
		public virtual void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
		{
			// @formatter:off
			if (error.Domain == "kCFErrorDomainCFNetwork" && error.Code == 311) {
				logger.Error($"Invoked DidFailProvisionalNavigation in {nameof(ConnectViewController)} due to a web proxy error. URL: {webView.Url?.AbsoluteString ?? "(null)"}, " +
				             $"ErrorDomain: {error.Domain}, ErrorCode: {(int) error.Code}, Description: {error.Description}");
			} else {
				logger.Error($"Invoked DidFailProvisionalNavigation in {nameof(ConnectViewController)}. URL: {webView.Url?.AbsoluteString ?? "(null)"}, ErrorDomain: {error.Domain}, " +
				             $"ErrorCode: {(int) error.Code}, Description: {error.Description}");
			}
			// @formatter:on

			offlineAction();
		}
	}
}
