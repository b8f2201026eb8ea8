/*
 * Shows the server authorization web page in a WKWebView and reports its outcome back to the page.
 * Accept takes the view model, logger and app delegate from the Unity container and attaches the
 * debugger, console, link, registration, navigation and close handlers. It then wipes stored
 * website data and loads the authorization URL. A registration message from the page is handed to
 * the view model's authorize command, and a success or failure status brings the window forward
 * and calls the matching JavaScript function. When offline, a bundled HTML page with localized
 * texts is shown instead.
 */
using AppKit;
using Foundation;
using NLog;
using FenriVo.Utility.System;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.SmartClientMac.View;
using FenriVo.SmartClientMac.WebView;
using FenriVo.SmartClient.Shared;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClient.Shared.ViewModel;
using ObjCRuntime;
using System.IO;
using System.Text;
using System.Net;
using System;
using Unity;
using WebKit;
using System.Diagnostics;

namespace FenriVo.SmartClientMac {
    [Register("ConnectViewController")]
    public class ConnectViewController : NSViewController, IUnityContainerAcceptor {
        /// <summary>
        /// Set from the storyboard and disposed in ReleaseDesignerOutlets.
        /// </summary>
        [Outlet]
        private WKWebView webKitWebView { get; set; }

        /// <summary>
        /// The loaded page must define these functions; a failed call is only logged.
        /// </summary>
        private const string JsCallSmartClientOnRegistrationSuccess = "SmartClientOnRegistrationSuccess();";
        private const string JsCallSmartClientOnRegistrationError = "SmartClientOnRegistrationError();";

        private const string OfflinePageFileName = "offlinepage.html";

        /// <summary>
        /// These fields stay null until Accept runs, so Accept must be called before any handler
        /// fires.
        /// </summary>
        private IConnectUfoDialogViewModel viewModel = null!;
        private ILogger logger = null!;
        private AppDelegate appDelegate = null!;

        /// <summary>
        /// Used when the controller is created from the storyboard through its native handle.
        /// </summary>
        public ConnectViewController(NativeHandle handle) : base(handle) { }

        public void Accept(IUnityContainer container) {
            container.ThrowIfNull(nameof(container));

            appDelegate = container.Resolve<AppDelegate>();
            viewModel = container.Resolve<IConnectUfoDialogViewModel>();
            logger = container.Resolve<ILogger>();

            viewModel.AuthorizeCommandStatus.ValueChanged += AuthorizeCommandStatus_ValueChanged;

            webKitWebView
                .AddDebugger(logger)
                .AddConsoleLog(logger)
                .AddOpenLinkInExternalBrowser(logger)
                .HandleRegistration(Authenticate, BringWindowToFront, logger)
                .HandleNavigation(
                    this.View,
                    builder => builder.SetOfflineAction(HandleIsOffline).SetFinishAction(BringWindowToFront),
                    logger
                )
                .HandleClose(this.View, HandleShouldClose, () => { }, logger);

            // Stored data is removed before loading, so the page starts without cookies from
            // earlier sessions. The URL is read with !, so it must be present.
            ClearCookies(() => webKitWebView.LoadRequest(new NSUrlRequest(new NSUrl(viewModel.AuthorizationRetrievalInformation.AuthorizationUrl!.Value.AbsoluteUri))));
        }

        private void ClearCookies(Action completion) {
            // Removes every data type modified since the distant past, so all records go;
            // completion runs once removal has finished.
            WKWebsiteDataStore.DefaultDataStore.RemoveDataOfTypes(WKWebsiteDataStore.AllWebsiteDataTypes, NSDate.DistantPast, completion);
        }

        public override void ViewDidAppear() {
            base.ViewDidAppear();

            // The title is set here because the view's window exists only once the view is shown
            // in one.
            Localize();
        }

        private void Authenticate(string message) {
            // The page's message is stored first so the command runs with it.
            viewModel.AuthorizationData = message;
            viewModel.AuthorizeCommand.Execute();
        }

        /// <summary>
        /// The bundled file is read on every call. Its placeholder tokens are replaced with
        /// HTML-encoded localized title, message and retry texts, and {TARGETURL} with the
        /// authorization URL, which is inserted without encoding.
        /// </summary>
        private string GetOfflinePageHtmlString() {
            FileInfo fileInfo = new FileInfo(Path.Combine(NSBundle.MainBundle.ResourcePath, OfflinePageFileName));

            using var stream = fileInfo.OpenRead();
            using var reader = new StreamReader(stream);

            StringBuilder builder = new StringBuilder(reader.ReadToEnd());
            builder
                .Replace("{String:201893}", WebUtility.HtmlEncode(ConnectUfoDialog.OfflinePage.Title))
                .Replace("{String:201901}", WebUtility.HtmlEncode(ConnectUfoDialog.OfflinePage.Message))
                .Replace("{String:201891}", WebUtility.HtmlEncode(ConnectUfoDialog.OfflinePage.Retry))
                .Replace("{TARGETURL}", viewModel.AuthorizationRetrievalInformation.AuthorizationUrl!.Value.AbsoluteUri);
            return builder.ToString();
        }

        private void Localize() {
            this.View.Window.Title = ConnectUfoDialog.Title;
        }

        private void HandleIsOffline() {
            webKitWebView.LoadHtmlString(GetOfflinePageHtmlString(), new NSUrl("file:///"));
        }

        /// <summary>
        /// Returning false keeps the window open. Before success the user is asked whether to quit,
        /// and Yes ends the whole app. After success the stored website data is cleared and the
        /// window is closed.
        /// </summary>
        private bool HandleShouldClose() {
            if (viewModel.AuthorizeCommandStatus.Value != AuthorizeCommandStatus.Success) {
                var alert = new NSAlert() {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = ConnectUfoDialog.CloseDialog.Title,
                    InformativeText = ConnectUfoDialog.CloseDialog.Message
                };
                alert.AddButton(Resources.YesButton);
                alert.AddButton(Resources.NoButton);

                if (alert.RunModal() == (int)NSAlertButtonReturn.First) {
                    appDelegate.Terminate(false);
                }

                return false;
            }

            ClearCookies();

            this.View.Window.Close();
            return true;
        }

        /// <summary>
        /// Unlike the overload above, this one fetches the records and removes each one's data
        /// types separately, with no completion action.
        /// </summary>
        private void ClearCookies() {
            WKWebsiteDataStore.DefaultDataStore.FetchDataRecordsOfTypes(WKWebsiteDataStore.AllWebsiteDataTypes, (array) => {
                for (nuint i = 0; i < array.Count; i++) {
                    var record = array.GetItem<WKWebsiteDataRecord>(i);
                    WKWebsiteDataStore.DefaultDataStore.RemoveDataOfTypes(record.DataTypes, [record], () => { });
                }
            });
        }

        private void AuthorizeCommandStatus_ValueChanged(object sender, ValueChangedEventArgs<AuthorizeCommandStatus> e) {
            // Statuses other than Success and Failure are ignored.
            switch (e.NewValue) {
                case AuthorizeCommandStatus.Success:
                    BringWindowToFront();
                    webKitWebView.EvaluateJavaScript(new NSString(JsCallSmartClientOnRegistrationSuccess), (result, error) => {
                        if (error != null) {
                            logger.Error($"Calling {JsCallSmartClientOnRegistrationSuccess} gave error: {error}");
                        }
                    });
                    break;
                case AuthorizeCommandStatus.Failure:
                    BringWindowToFront();
                    webKitWebView.EvaluateJavaScript(new NSString(JsCallSmartClientOnRegistrationError), (result, error) => {
                        if (error != null) {
                            logger.Error($"Calling {JsCallSmartClientOnRegistrationError} gave error: {error}");
                        }
                    });
                    break;
            }
        }

        private void BringWindowToFront() {
            // Activates this process's app and all its windows even while another app is active.
            NSRunningApplication.GetRunningApplication(Process.GetCurrentProcess().Id).Activate(NSApplicationActivationOptions.ActivateAllWindows | NSApplicationActivationOptions.ActivateIgnoringOtherWindows);
        }

        private void ReleaseDesignerOutlets() {
            if (webKitWebView != null) {
                webKitWebView.Dispose();
                webKitWebView = null!;
            }
        }
    }
}
