/*
 * Drives a status window that shows connection state plus server, peer, tenant, version and
 * location details, and offers reconnect, reset-location, update, diagnostics and close buttons.
 * Accept receives the dependency container and resolves the view model and the diagnostics and
 * emergency-mode services, then ConnectModel fills each text field once and subscribes to the view
 * model's value-changed events. Every handler pushes its UI write through InvokeOnMainThread, so
 * view-model events may be raised on any thread. ViewDidAppear and Localize read the resolved
 * services, so Accept has to run first. Appearing and disappearing start and stop the diagnostics
 * configuration receiver in pairs.
 */
using System;
using AppKit;
using Foundation;
using NLog;
using FenriVo.SmartClient.Shared;
using FenriVo.SmartClient.Shared.Logic.Diagnostics;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.Utility.System;
using FenriVo.ViewModel.ComponentModel;
using Unity;
using static FenriVo.SmartClient.Shared.Resources.StatusView.StatusItemText;

namespace FenriVo.SmartClientMac;

/// <summary>
/// The Register name exposes the class to the Objective-C runtime, so the storyboard or nib can
/// create it and bind the outlets and actions below.
/// </summary>
[Register("AboutViewController")]
public class AboutViewController : NSViewController, View.IUnityContainerAcceptor
{
  /// <summary>
  /// Resolved in Accept before the try block, so the catch handlers in Accept and ViewDidAppear can
  /// use it.
  /// </summary>
  private ILogger logger;
  /// <summary>
  /// Stays null until Accept resolves it. The action methods null-check it, but the other members
  /// use it directly.
  /// </summary>
  private IAboutViewModel viewModel;

  private IDiagnosticsService diagnosticsService;
  private IEmergencyModeService emergencyModeService;
  /// <summary>
  /// Starts false because ConnectModel already starts the receiver, so the first appearance must
  /// not start it again. ViewDidDisappear sets it to true.
  /// </summary>
  private bool diagnosticsReceiveStopped;

  /// <summary>
  /// Used by the native runtime when the controller is loaded from the interface file. Dependencies
  /// arrive later through Accept, not here.
  /// </summary>
  public AboutViewController(ObjCRuntime.NativeHandle handle) : base (handle)
  {
  }

  public override void ViewDidAppear()
  {
    try
    {
      // The base call comes first inside the try block, so a failure in any later step is logged
      // instead of propagating into AppKit.
      base.ViewDidAppear();

      // The location is shown read-only on each appearance. The diagnostics button is switched
      // back on here, whatever state SetButtonsEnabled left it in.
      this.locationTextField.Editable = false;
      this.outletDiagnostic.Enabled = true;

      // For example, open, close and reopen: ConnectModel starts the receiver, close stops it and
      // sets the flag, and reopening starts it again and clears the flag.
      if (this.diagnosticsReceiveStopped)
      {
        this.diagnosticsService.StartReceiveDiagnosticsConfiguration();
        this.diagnosticsReceiveStopped = false;
      }

      // Localize needs View.Window, which only exists once the view sits in a window, so it runs
      // on appearance rather than in Accept.
      this.Localize();
    }
    catch (Exception exception)
    {
      this.logger.Error(exception, "Error on appearing the view: " + exception.Message);
    }
  }

  public override void ViewDidDisappear()
  {
    // Pairs with StartReceiveDiagnosticsConfiguration at the end of ConnectModel; each appearance
    // cycle that closes the window stops the receiver, and the next ViewDidAppear starts it again.
    this.diagnosticsService.StopReceiveDiagnosticsConfiguration();
    this.diagnosticsReceiveStopped = true;

    base.ViewDidDisappear();
  }

  public void Accept(IUnityContainer container)
  {
    // Guards the container before anything is resolved from it.
    container.ThrowIfNull(nameof(container));

    this.logger = container.Resolve<ILogger>();

    try
    {
      this.viewModel = container.Resolve<IAboutViewModel>();
      this.diagnosticsService = container.Resolve<IDiagnosticsService>();
      this.emergencyModeService = container.Resolve<IEmergencyModeService>();

      container.Resolve<ILogger>();
      // ConnectModel is called only after all three dependencies are resolved, because its first
      // status update reads the emergency-mode service.
      this.ConnectModel();
    }
    catch (Exception exception)
    {
      this.logger.Error(exception, "Error accepting container: " + exception.Message);
    }
  }

  private void Localize()
  {
    // Sets the static captions and button titles from resources on the calling thread. The
    // diagnostics button title uses the same choice as UpdateDiagnosticsButtonText, so it matches
    // the current upload setting.
    this.View.Window.Title = Resources.StatusView.Title;
    this.statusLabel.StringValue = Resources.StatusView.StatusItemLabel;
    this.serverLabel.StringValue = Resources.StatusView.ServerNameLabel;
    this.peerIdLabel.StringValue = Resources.StatusView.PeerIdLabel;
    this.tenantSerialLabel.StringValue = Resources.StatusView.TenantSerialLabel;
    this.productVersionLabel.StringValue = Resources.StatusView.ProductVersionLabel;
    this.installerPackageNameLabel.StringValue = Resources.StatusView.InstallerPackageNameLabel;
    this.installerPackageVersionLabel.StringValue = Resources.StatusView.InstallerPackageVersionLabel;
    this.locationLabel.StringValue = Resources.StatusView.LocationLabel;
    this.outletClose.Title = Resources.StatusView.CloseButton;
    this.outletReregister.Title = Resources.StatusView.ReconnectButton;
    this.outletDiagnostic.Title = this.viewModel.IsDiagnosticsUploadEnabled.Value
      ? Resources.StatusView.Diagnostic.SendDiagnosticsButton
      : Resources.StatusView.Diagnostic.SaveLogButton;
    this.outletResetLocation.Title = Resources.StatusView.ResetLocationButton;
    this.outletUpdate.Title = Resources.StatusView.UpdateButton;
  }

  private void ConnectModel()
  {
    // The registration and emergency end-date events are subscribed before the first status
    // update, so a change that arrives during the setup is still shown.
    this.viewModel.RegistrationStatus.ValueChanged += this.RegistrationStatusValueChanged;
    this.viewModel.EmergencyModeEndDate.ValueChanged += this.EmergencyModeEndDateValueChanged;

    this.UpdateStatusText();

    // Each handler is called once with null arguments to show the current value, then subscribed
    // for later changes. The handlers ignore their arguments, so passing null is harmless.
    this.ServerName_ValueChanged(null, null);
    this.viewModel.ServerName.ValueChanged += ServerName_ValueChanged;
    this.PeerId_ValueChanged(null, null);
    this.viewModel.PeerId.ValueChanged += this.PeerId_ValueChanged;
    this.TenantSerial_ValueChanged(null, null);
    this.viewModel.TenantSerial.ValueChanged += this.TenantSerial_ValueChanged;
    this.InstallerPackageName_ValueChanged(null, null);
    this.viewModel.InstallerPackageName.ValueChanged += this.InstallerPackageName_ValueChanged;
    this.InstallerPackageVersion_ValueChanged(null, null);
    this.viewModel.InstallerPackageVersion.ValueChanged += this.InstallerPackageVersion_ValueChanged;
    this.ProductVersion_ValueChanged(null, null);
    this.viewModel.ProductVersion.ValueChanged += this.ProductVersion_ValueChanged;
    this.LocationName_ValueChanged(null, null);
    this.viewModel.LocationName.ValueChanged += this.LocationName_ValueChanged;

    this.IsUpdateAvailable_ValueChanged(null, null);
    this.viewModel.IsUpdateAvailable.ValueChanged += this.IsUpdateAvailable_ValueChanged;

    // These four events get no initial call. Buttons keep their designer state until one of the
    // commands changes state.
    this.viewModel.IsExecutingReconnectCommand.ValueChanged += this.IsExecutingReconnectCommand_ValueChanged;
    this.viewModel.IsExecutingResetLocationCommand.ValueChanged += this.IsExecutingResetLocationCommand_ValueChanged;
    this.viewModel.IsExecutingUpdateCommand.ValueChanged += this.IsExecutingUpdateCommand_ValueChanged;
    this.viewModel.IsExecutingDiagnosticsCommand.ValueChanged += this.IsExecutingDiagnosticsCommand_ValueChanged;

    this.UpdateDiagnosticsButtonText();
    this.viewModel.IsDiagnosticsUploadEnabled.ValueChanged += this.IsDiagnosticsUploadEnabled_ValueChanged;

    // Matches the StopReceiveDiagnosticsConfiguration call in ViewDidDisappear.
    this.diagnosticsService.StartReceiveDiagnosticsConfiguration();
  }

  private void EmergencyModeEndDateValueChanged(object sender, ValueChangedEventArgs<EmergencyModeEndDate> e)
  {
    this.UpdateStatusText();
  }

  private void RegistrationStatusValueChanged(object sender, ValueChangedEventArgs<RegistrationStatus> e)
  {
    this.UpdateStatusText();
  }

  private void IsDiagnosticsUploadEnabled_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
  {
    this.UpdateDiagnosticsButtonText();
  }

  private void IsUpdateAvailable_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
  {
    // The update button is visible only while an update is reported as available.
    this.InvokeOnMainThread(() => { this.outletUpdate.Hidden = !this.viewModel.IsUpdateAvailable.Value; });
  }

  /// <summary>
  /// Reads every input inside the main-thread lambda, so it shows the values at dispatch time
  /// rather than when the event fired.
  /// </summary>
  private void UpdateStatusText()
  {
    this.InvokeOnMainThread(() =>
    {
      // Priority order: emergency mode, then location reset, then reconnect, then the registration
      // status. For example, with no emergency, no reset running and a reconnect running, the text
      // is Reconnecting whatever the registration status is.
      this.statusTextField.StringValue = this.emergencyModeService.IsEmergencyMode
        ? string.Format(
          EmergencyModeUntil,
          this.emergencyModeService.EmergencyModeEndDate?.Value.ToLocalTime()
        )
        : this.viewModel.IsExecutingResetLocationCommand.Value switch
        {
          true => ResettingLocation,
          false => this.viewModel.IsExecutingReconnectCommand.Value
            ? Reconnecting
            : this.viewModel.RegistrationStatus.Value switch
            {
              RegistrationStatus.NotRegistered or RegistrationStatus.RegistrationFailed => NotConnected,
              RegistrationStatus.Registering => Connecting,
              RegistrationStatus.Reregistering => Connected,
              RegistrationStatus.Registered => Connected,
              _ => throw new ArgumentOutOfRangeException(),
            }
        };
    });
  }

  private void UpdateDiagnosticsButtonText()
  {
    this.InvokeOnMainThread(() =>
    {
      this.outletDiagnostic.Title = this.viewModel.IsDiagnosticsUploadEnabled.Value
        ? Resources.StatusView.Diagnostic.SendDiagnosticsButton
        : Resources.StatusView.Diagnostic.SaveLogButton;
    });
  }

  /// <summary>
  /// Each of the text-field handlers copies one view-model string into its field on the main thread
  /// and reads the current value instead of the event arguments.
  /// </summary>
  private void ServerName_ValueChanged(object sender, ValueChangedEventArgs<string> e)
  {
    this.InvokeOnMainThread(() => { this.serverTextField.StringValue = this.viewModel.ServerName.Value; });
  }

  private void PeerId_ValueChanged(object sender, ValueChangedEventArgs<string> e)
  {
    this.InvokeOnMainThread(() => { this.peerIdTextField.StringValue = this.viewModel.PeerId.Value; });
  }

  private void TenantSerial_ValueChanged(object sender, ValueChangedEventArgs<string> e)
  {
    this.InvokeOnMainThread(() => { this.tenantSerialTextField.StringValue = this.viewModel.TenantSerial.Value; });
  }

  private void InstallerPackageName_ValueChanged(object sender, ValueChangedEventArgs<string> e)
  {
    this.InvokeOnMainThread(() =>
    {
      this.installerPackageNameTextField.StringValue = this.viewModel.InstallerPackageName.Value;
    });
  }

  private void InstallerPackageVersion_ValueChanged(object sender, ValueChangedEventArgs<string> e)
  {
    this.InvokeOnMainThread(() =>
    {
      this.installerPackageVersionTextField.StringValue = this.viewModel.InstallerPackageVersion.Value;
    });
  }

  private void ProductVersion_ValueChanged(object sender, ValueChangedEventArgs<string> e)
  {
    this.InvokeOnMainThread(() => { this.productVersionTextField.StringValue = this.viewModel.ProductVersion.Value; });
  }

  private void LocationName_ValueChanged(object sender, ValueChangedEventArgs<string> e)
  {
    this.InvokeOnMainThread(() => { this.locationTextField.StringValue = this.viewModel.LocationName.Value; });
  }

  /// <summary>
  /// Reconnect and reset-location both feed the status text as well as button state. The update and
  /// diagnostics commands only affect the buttons.
  /// </summary>
  private void IsExecutingReconnectCommand_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
  {
    this.UpdateStatusText();
    this.SetButtonsEnabled();
  }

  private void IsExecutingResetLocationCommand_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
  {
    this.UpdateStatusText();
    this.SetButtonsEnabled();
  }

  private void IsExecutingUpdateCommand_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
  {
    this.SetButtonsEnabled();
  }

  private void IsExecutingDiagnosticsCommand_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
  {
    this.SetButtonsEnabled();
  }

  private void SetButtonsEnabled()
  {
    // Computed on the calling thread before the dispatch. If any one of the four commands is
    // running, all five buttons are disabled, including Close.
    var disabled = this.viewModel.IsExecutingResetLocationCommand.Value
                   || this.viewModel.IsExecutingReconnectCommand.Value
                   || this.viewModel.IsExecutingUpdateCommand.Value
                   || this.viewModel.IsExecutingDiagnosticsCommand.Value;

    this.InvokeOnMainThread(() =>
    {
      // Skips outlets that are null, for example after ReleaseDesignerOutlets has cleared them.
      void SetDisabled(NSButton button)
      {
        if (button != null)
          button.Enabled = !disabled;
      }

      SetDisabled(this.outletResetLocation);
      SetDisabled(this.outletReregister);
      SetDisabled(this.outletUpdate);
      SetDisabled(this.outletDiagnostic);
      SetDisabled(this.outletClose);
    });
  }

  #region Designer outlets and related code

  /// <summary>
  /// Bound by the interface file through the Outlet attribute. Each property is null until loading
  /// connects it and again after ReleaseDesignerOutlets.
  /// </summary>
  [Outlet]
  private NSTextField installerPackageNameLabel { get; set; }

  [Outlet]
  private NSTextField installerPackageNameTextField { get; set; }

  [Outlet]
  private NSTextField installerPackageVersionLabel { get; set; }

  [Outlet]
  private NSTextField installerPackageVersionTextField { get; set; }

  [Outlet]
  private NSTextField locationLabel { get; set; }

  [Outlet]
  private NSTextField locationTextField { get; set; }

  [Outlet]
  private NSButton outletClose { get; set; }

  [Outlet]
  private NSButton outletDiagnostic { get; set; }

  [Outlet]
  private NSButton outletReregister { get; set; }

  [Outlet]
  private NSButton outletResetLocation { get; set; }

  [Outlet]
  private NSButton outletUpdate { get; set; }

  [Outlet]
  private NSTextField peerIdLabel { get; set; }

  [Outlet]
  private NSTextField peerIdTextField { get; set; }

  [Outlet]
  private NSTextField productVersionLabel { get; set; }

  [Outlet]
  private NSTextField productVersionTextField { get; set; }

  [Outlet]
  private NSTextField serverLabel { get; set; }

  [Outlet]
  private NSTextField serverTextField { get; set; }

  [Outlet]
  private NSTextField statusLabel { get; set; }

  [Outlet]
  private NSTextField statusTextField { get; set; }

  [Outlet]
  private NSTextField tenantSerialLabel { get; set; }

  [Outlet]
  private NSTextField tenantSerialTextField { get; set; }

  /// <summary>
  /// Closing the window also takes the view off screen, which goes through ViewDidDisappear and
  /// stops the diagnostics receiver.
  /// </summary>
  [Action("actionClose:")]
  private void ActionClose(NSObject sender)
  {
    this.View.Window.Close();
  }

  [Action("actionDiagnostic:")]
  private void ActionDiagnostic(NSObject sender)
  {
    // The null-conditional turns a click into a no-op when Accept never resolved a view model.
    // Button enabling while the command runs comes from the IsExecuting events, not from here.
    this.viewModel?.DiagnosticsCommand.Execute();
  }

  [Action("actionReregister:")]
  private void ActionReregister(NSObject sender)
  {
    this.viewModel?.ReconnectCommand.Execute();
  }

  [Action("actionResetLocation:")]
  private void ActionResetLocation(NSObject sender)
  {
    this.viewModel?.ResetLocationCommand.Execute();
  }

  [Action("actionUpdate:")]
  private void ActionUpdate(NSObject sender)
  {
    this.viewModel?.UpdateCommand.Execute();
  }

  /// <summary>
  /// Disposes each outlet's native wrapper and clears the property. The null checks make a second
  /// call, or a call for outlets that were never connected, do nothing.
  /// </summary>
  void ReleaseDesignerOutlets()
  {
    if (installerPackageNameLabel != null)
    {
      installerPackageNameLabel.Dispose();
      installerPackageNameLabel = null;
    }

    if (installerPackageNameTextField != null)
    {
      installerPackageNameTextField.Dispose();
      installerPackageNameTextField = null;
    }

    if (installerPackageVersionLabel != null)
    {
      installerPackageVersionLabel.Dispose();
      installerPackageVersionLabel = null;
    }

    if (installerPackageVersionTextField != null)
    {
      installerPackageVersionTextField.Dispose();
      installerPackageVersionTextField = null;
    }

    if (locationLabel != null)
    {
      locationLabel.Dispose();
      locationLabel = null;
    }

    if (locationTextField != null)
    {
      locationTextField.Dispose();
      locationTextField = null;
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

    if (outletReregister != null)
    {
      outletReregister.Dispose();
      outletReregister = null;
    }

    if (outletResetLocation != null)
    {
      outletResetLocation.Dispose();
      outletResetLocation = null;
    }

    if (outletUpdate != null)
    {
      outletUpdate.Dispose();
      outletUpdate = null;
    }

    if (peerIdLabel != null)
    {
      peerIdLabel.Dispose();
      peerIdLabel = null;
    }

    if (peerIdTextField != null)
    {
      peerIdTextField.Dispose();
      peerIdTextField = null;
    }

    if (productVersionLabel != null)
    {
      productVersionLabel.Dispose();
      productVersionLabel = null;
    }

    if (productVersionTextField != null)
    {
      productVersionTextField.Dispose();
      productVersionTextField = null;
    }

    if (serverLabel != null)
    {
      serverLabel.Dispose();
      serverLabel = null;
    }

    if (serverTextField != null)
    {
      serverTextField.Dispose();
      serverTextField = null;
    }

    if (statusLabel != null)
    {
      statusLabel.Dispose();
      statusLabel = null;
    }

    if (statusTextField != null)
    {
      statusTextField.Dispose();
      statusTextField = null;
    }

    if (tenantSerialLabel != null)
    {
      tenantSerialLabel.Dispose();
      tenantSerialLabel = null;
    }

    if (tenantSerialTextField != null)
    {
      tenantSerialTextField.Dispose();
      // Cleared last, which leaves every outlet null. Later code that touches outlets must
      // tolerate null, as SetButtonsEnabled does.
      tenantSerialTextField = null;
    }
  }

  #endregion
}
