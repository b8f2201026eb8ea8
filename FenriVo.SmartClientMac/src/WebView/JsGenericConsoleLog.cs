/*
 * Routes JavaScript console output from a WebKit page into NLog. The script text replaces the
 * page's console object so that log posts to the consoleLog handler while error and exception post
 * to consoleError. It also installs window.onerror to post one formatted string to consoleError.
 * Each handler instance logs every message it receives at its fixed level with its fixed prefix.
 */
using NLog;
using Foundation;
using WebKit;

namespace FenriVo.SmartClientMac.WebView
{
	internal class JsGenericConsoleLog : WKScriptMessageHandler
	{
		internal const string ConsoleLogMessageHandlerName   = "consoleLog";
		internal const string ConsoleErrorMessageHandlerName = "consoleError";
		internal const string JsInstallLoggingErrorHandling
			= "var console = {" +
			  // @formatter:off
			  "log: function(msg){window.webkit.messageHandlers." + ConsoleLogMessageHandlerName   + ".postMessage(msg)}," +
			  "error: function(msg){window.webkit.messageHandlers." + ConsoleErrorMessageHandlerName + ".postMessage(msg)}," +
			  "exception: function(msg){window.webkit.messageHandlers." + ConsoleErrorMessageHandlerName + ".postMessage(msg)}" +
			  // @formatter:on
			  "};" +
			  "(function(){" +
			  "window.onerror = " +
			  $"(errorMsg, url, line, column, error)   => {{ window.webkit.messageHandlers.{ConsoleErrorMessageHandlerName}" +
			  "" +
			  ".postMessage('errorMsg: ' + errorMsg + ' url: ' + url + ' line: ' + line + ' column: ' + column + ' error: ' + error); }" +
			  "})();";

		private readonly ILogger  logger;
		private readonly LogLevel logLevel;
		private readonly string   prefix;

		public JsGenericConsoleLog(ILogger logger, LogLevel logLevel, string prefix)
		{
			this.logger   = logger;
			this.logLevel = logLevel;
			this.prefix   = prefix;
		}

		public override void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
		{
			logger.Log(logLevel, ToString());

			// Local function shadowing object.ToString; a null body logs just the prefix,
			// otherwise the body's own text follows the prefix directly.
			string ToString()
			{
				var body = message.Body;
				if (body == null) {
					return prefix;
				}

				return prefix + body;
			}
		}
	}
}
