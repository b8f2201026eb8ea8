/*
 * Runs the web submission status window, which shows the connected server URL and lets the user
 * trigger a connection check, close the window or save the diagnostic log through the base class.
 * Accept must run before the view appears, because ConnectModel reads the view model and
 * subscribes to its Url and ClientIsCheckingOnlineStatus changes. Both change handlers ignore
 * their arguments, reread the view model and update the controls on the main thread.
 */
using System;
using AppKit;
using Foundation;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClientMac.View;
using FenriVo.Utility.System;
using Unity;

namespace FenriVo.SmartClientMac;

[Register("IppViewController")]
public class IppViewController : DiagnosticControllerBase, IUnityContainerAcceptor
{
  [Outlet] private NSTextField ConnectedServerLabel { get; set; }

  [Outlet] private NSTextField ConnectedServerTextField { get; set; }

  [Outlet] private NSButton outletCheckConnection { get; set; }

  [Outlet] private NSButton outletClose { get; set; }

  [Outlet] private NSButton outletDiagnostic{ get; set; }

  /// <summary>
  /// Set in Accept; the check and diagnostic actions depend on these fields.
  /// </summary>
  private IWebSubmissionViewModel viewModel;
  private ILogger logger;
  private ILogging logging;

  // Called when created from unmanaged code
  public IppViewController(ObjCRuntime.NativeHandle handle) : base(handle)
  {
  }


  #region ViewController

  public override void ViewDidAppear()
  {
    base.ViewDidAppear();
    Localize();
    // Localize runs before ConnectModel, and both run on every appearance of the view.
    ConnectModel();
  }

  #endregion

  private void Localize()
  {
    View.Window.Title = IppStatusDialog.Title;
    ConnectedServerLabel.StringValue = IppStatusDialog.ConnectedServerLabel;

    outletClose.Title = StatusView.CloseButton;
    outletDiagnostic.Title = StatusView.Diagnostic.SaveLogButton;
    outletCheckConnection.Title = IppStatusDialog.CheckConnectionButton;
  }

  private void ConnectModel()
  {
    // Each handler is called once directly so the controls show current values before any change
    // event arrives.
    this.Url_ValueChanged(default, null);
    this.viewModel.Url.ValueChanged += Url_ValueChanged;

    this.ClientIsCheckingOnlineStatus_ValueChanged(default, null);
    this.viewModel.ClientIsCheckingOnlineStatus.ValueChanged += ClientIsCheckingOnlineStatus_ValueChanged;

    // Set once here; the check button is hidden when the remote server cannot be checked.
    outletCheckConnection.Hidden = !viewModel.RemoteServerIsCheckable;
  }

  private void Url_ValueChanged(object? sender, FenriVo.ViewModel.ComponentModel.ValueChangedEventArgs<string?> e)
  {
    // InvokeOnMainThread keeps the AppKit update on the main thread whichever thread raises the
    // event.
    this.InvokeOnMainThread(() => ConnectedServerTextField.StringValue = this.viewModel.Url.Value);
  }

  private void ClientIsCheckingOnlineStatus_ValueChanged(object? sender, FenriVo.ViewModel.ComponentModel.ValueChangedEventArgs<bool> e)
  {
    // The check button is disabled while a check is running, e.g. a Value of true gives Enabled
    // false.
    this.InvokeOnMainThread(() => outletCheckConnection.Enabled = !this.viewModel.ClientIsCheckingOnlineStatus.Value);
  }

  public void Accept(IUnityContainer container)
  {
    container.ThrowIfNull();

    this.viewModel = container.Resolve<IWebSubmissionViewModel>();
    this.logger = container.Resolve<ILogger>();
    this.logging = container.Resolve<ILogging>();
  }

  #region Actions

  [Action("actionCheckConnection:")]
  private void actionCheckConnection(NSObject sender)
  {
    // The null-conditional call makes a click before Accept do nothing.
    this.viewModel?.CheckToken.Execute();
  }

  [Action("actionClose:")]
  private void actionClose(NSObject sender)
  {
    View?.Window?.Close();
  }

  [Action("actionDiagnostic:")]
  private void actionDiagnostic(NSObject sender)
  {
    SaveDiagnostic(sender);
  }

  #endregion

  #region Diagnostic

  protected override ILogging Logging => this.logging;
  /// <summary>
  /// Suggested name in the save panel, which restricts the file to the log extension.
  /// </summary>
  protected override string DiagnosticFilename => "WebSubmissionHelper";

  #endregion

  /// <summary>
  /// Disposes each outlet that is set and clears it, so repeated calls do nothing further.
  /// </summary>
  private void ReleaseDesignerOutlets()
  {
    if (ConnectedServerLabel != null)
    {
      ConnectedServerLabel.Dispose();
      ConnectedServerLabel = null;
    }

    if (ConnectedServerTextField != null)
    {
      ConnectedServerTextField.Dispose();
      ConnectedServerTextField = null;
    }

    if (outletClose != null)
    {
      outletClose.Dispose();
      outletClose = null;
    }

    if (outletDiagnostic != null)
    {
      outletDiagnostic.Dispose();
      outletDiagnostic = null;
    }

    if (outletCheckConnection != null)
    {
      outletCheckConnection.Dispose();
      outletCheckConnection = null;
    }
  }
}
