/*
 * Shows a web page in which the user picks a location, and reports the outcome to the location
 * selection service at most once. Accept resolves the services, injects an access token into the
 * web view, registers message, navigation and close handlers, then loads the page. A selection
 * posted by the page runs SelectLocationAndClose, which reports success and closes the window. Any
 * other close reaches HandleWillClose, which reports cancellation. Both paths set
 * hasCalledCallback and cancel the shared token source, so whichever runs first wins and the later
 * one returns early.
 */
using System;
using System.Threading;
using AppKit;
using Foundation;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.LocationSelection;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.View;
using FenriVo.SmartClientMac.WebView;
using FenriVo.Utility.System;
using ObjCRuntime;
using Unity;
using Unity.Resolution;
using WebKit;
using ILogger = NLog.ILogger;

namespace FenriVo.SmartClientMac;

[Register("LocationSelectionController")]
public class LocationSelectionController : NSViewController, IUnityContainerAcceptor
{
    private ILogger logger;
    private ILocationSelectionService locationSelectionService;
    private IPeerConfiguration peerConfiguration;
    private IPeerAuthorizationService peerAuthorizationService;

    /// <summary>
    /// Cancelled on both reporting paths, so a token fetch still in progress in Accept stops once
    /// the outcome is known.
    /// </summary>
    private CancellationTokenSource cancellationSource;

    // Needed to avoid possible repeated callback since we cancel the job on widow unload
    private bool hasCalledCallback;

    public LocationSelectionController(NativeHandle handle)
        : base(handle)
    {
    }

    [Outlet]
    private WKWebView webKitWebView { get; set; }

    /// <summary>
    /// All service fields stay null until this runs, so it must be called before the window can
    /// report anything.
    /// </summary>
    public async void Accept(IUnityContainer container)
    {
        container.ThrowIfNull(nameof(container));

        this.logger = container.Resolve<ILogger>();
        this.locationSelectionService = container.Resolve<ILocationSelectionService>();
        this.peerConfiguration = container.Resolve<IPeerConfiguration>();
        this.peerAuthorizationService = container.Resolve<IPeerAuthorizationService>();

        this.cancellationSource = new CancellationTokenSource();

        // This observes close notifications of every window, hence the identity check. It covers a
        // close that happens while the token fetch below is still awaited, before HandleClose has
        // installed the window delegate.
        var closeObserver = NSWindow.Notifications.ObserveWillClose((sender, args) =>
        {
            if (this.View.Window != null && args.Notification.Object == this.View.Window)
            {
                this.HandleWillClose();
            }
        });

        // Order matters here: the token script and every handler are added before LoadRequest, so
        // the page never runs without them.
        try
        {
            (await this.webKitWebView
                .InjectAuthenticationAsync(this.peerAuthorizationService, this.logger, this.cancellationSource.Token))
                .AddDebugger(this.logger)
                .AddConsoleLog(this.logger)
                .HandleLocationSelection(this.SelectLocationAndClose, this.logger)
                .HandleNavigation(this.View, builder => { builder.SetOfflineAction(this.HandleIsOffline); }, this.logger)
                .HandleClose(this.View, this.HandleShouldClose, this.HandleWillClose, this.logger)
                .LoadRequest(new NSUrlRequest(new NSUrl($"https://{this.peerConfiguration.UniFlowOnlineDomainName}/SmartClientPublicPages/#locations")));
        }
        catch (Exception ex)
        {
            this.logger.Error(ex, "Failed to prepare the location selection page");
            // Reports cancellation before closing. If a close handler also fires,
            // hasCalledCallback makes that second call return early.
            this.HandleWillClose();
            this.View.Window?.Close();
        }
        finally
        {
            // After a successful setup, later closes are seen through the window delegate set by
            // HandleClose instead.
            closeObserver.Dispose();
        }
    }

    public override void ViewDidAppear()
    {
        base.ViewDidAppear();

        this.Localize();
    }

    private void Localize()
    {
        this.View.Window.Title = LocationSelectionDialog.Title;
    }

    private void HandleIsOffline()
    {
        this.webKitWebView.LoadHtmlString(
            """
            <!DOCTYPE HTML>
            <html lang="en-US">
            <head>
                <meta charset="UTF-8">
            	<title>Unable to reach uniFLOW Online</title>
            </head>
            <body>
            <h1>Unable to reach uniFLOW Online</h1>
            </body>
            </html>
            """,
            new NSUrl("file:///"));
    }

    private void SelectLocationAndClose(string locationId)
    {
        // Set before the service call so the will-close delegate, triggered by the Close below,
        // does not also report a cancellation.
        this.hasCalledCallback = true;
        this.locationSelectionService.LocationSelectionWindowCallback(true, locationId);
        this.cancellationSource.Cancel();
        this.View.Window.Close();
    }
    
    private void HandleWillClose()
    {
        if (this.hasCalledCallback)
        {
            return;
        }

        this.logger.Info("Cancelling job due to external window close in LocationSelectionController");
        
        this.hasCalledCallback = true;
        this.locationSelectionService.LocationSelectionWindowCallback(false, null);
        this.cancellationSource.Cancel();
    }

    private bool HandleShouldClose()
    {
        this.View.Window.Close();
        return true;
    }

    private void ReleaseDesignerOutlets()
    {
        if (this.webKitWebView != null)
        {
            this.webKitWebView.Dispose();
            this.webKitWebView = null;
        }
    }
}
