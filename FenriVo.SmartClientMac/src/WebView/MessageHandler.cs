/*
 * Adapts a WebKit script message to a plain string callback. Only string bodies are passed
 * through; a body of any other type, such as a number or an object, reaches the callback as null.
 * Exceptions from the callback are logged as warnings and not passed back to WebKit.
 */
using System;
using Foundation;
using NLog;
using WebKit;

namespace FenriVo.SmartClientMac.WebView;

public class MessageHandler : WKScriptMessageHandler
{
    private readonly Action<string> messageHandlerAction;
    private readonly ILogger logger;

    public MessageHandler(Action<string> messageHandlerFunc, ILogger logger)
    {
        this.messageHandlerAction = messageHandlerFunc;
        this.logger = logger;
    }

    public override void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
    {
        try
        {
            this.logger.Trace("intercepted custom HandleMessage event via message handler");
            var body = (message.Body as NSString)?.ToString();
            
            this.logger.Trace($"Received script message, length: {body?.Length ?? 0}");
            
            this.messageHandlerAction(body);
        }
        catch (Exception e)
        {
            this.logger.Warn(e, "Error executing messageHandlerAction: " + e.Message);
        }
    }
}
