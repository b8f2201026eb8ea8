/*
 * Opens and closes the app's windows and alerts on behalf of the view model. Windows come from the
 * storyboard by identifier and live in two independent slots, a main one and an auxiliary one.
 * Switching a slot first closes and disposes what it held, then instantiates the new controller
 * and hands the Unity container to its content view controller. It then shows the window and
 * brings the app to the front. The public methods run their work on the main thread through the
 * app delegate; ShowConfirmQuitDialog and Dispose run on the calling thread.
 */
using AppKit;
using Foundation;
using FenriVo.SmartClient.Shared;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.Utility.System;
using Unity;

namespace FenriVo.SmartClientMac.View;

using System.Diagnostics.CodeAnalysis;
using System.IO;

internal sealed class Dialogs(NSStoryboard storyboard, AppDelegate appDelegate, IUnityContainer container) : IDialogs
{
  /// <summary>
  /// Storyboard identifiers of the window controllers; each must match a scene in the storyboard.
  /// </summary>
  private const string AboutDialogName = "about";
  private const string ConnectDialogName = "connect";
  private const string IppDialogName = "ipp";
  private const string DeviceSelectionDialogName = "deviceselection";
  private const string LocationSelectionDialogName = "locationselection";

  private readonly AppDelegate appDelegate = appDelegate.ThrowIfNull(nameof(appDelegate));
  private readonly IUnityContainer container = container.ThrowIfNull(nameof(container));
  private readonly NSStoryboard storyboard = storyboard.ThrowIfNull(nameof(storyboard));

  /// <summary>
  /// Main slot: holds at most one controller; SwitchWindow replaces it and CloseActiveWindow clears
  /// it.
  /// </summary>
  private NSWindowController? windowController;
  /// <summary>
  /// Auxiliary slot, separate from the main one, so a selection dialog can stay open beside the
  /// main window.
  /// </summary>
  private NSWindowController? auxiliaryWindowController;

  public void CloseStatusView()
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      this.CloseActiveWindow();
    });
  }

  public void ShowConnectUFODialog()
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      this.CloseActiveWindow();
      this.SwitchWindow(ConnectDialogName, true);
    });
  }

  public void ShowStatusView()
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      this.CloseActiveWindow();
      this.SwitchWindow(AboutDialogName, true);
    });
  }

  public void ShowIppView()
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      // No explicit close is needed here because SwitchWindow closes the current main window
      // itself.
      this.SwitchWindow(IppDialogName, true);
    });
  }

  public void ShowDeviceSelectionDialog()
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      this.SwitchAuxiliaryWindow(DeviceSelectionDialogName);
    });
  }

  public void HideDeviceSelectionDialog()
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      // Switching to the device-selection window and then closing it leaves the auxiliary slot
      // empty, whichever auxiliary window was open before.
      this.SwitchAuxiliaryWindow(DeviceSelectionDialogName);
      this.CloseActiveAuxiliaryWindow();
    });
  }

  public void ShowLocationSelectionDialog()
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      this.SwitchAuxiliaryWindow(LocationSelectionDialogName);
    });
  }

  public void ShowAlert(string title, string message)
  {
    title.ThrowIfNull(nameof(title));
    message.ThrowIfNull(nameof(message));

    this.appDelegate.InvokeOnMainThread(() =>
    {
      var alert = new NSAlert
      {
        AlertStyle = NSAlertStyle.Warning,
        MessageText = title,
        InformativeText = message
      };
      // A single button, so RunModal's result is not needed.
      alert.AddButton(Resources.OKButton);

      alert.RunModal();
    });
  }

  public void ShowInfo(string title, string message, List<ButtonConfiguration> buttons)
  {
    title.ThrowIfNull(nameof(title));
    message.ThrowIfNull(nameof(message));
    buttons.ThrowIfNull(nameof(buttons));

    this.appDelegate.InvokeOnMainThread(() =>
    {
      NSAlert alert = new()
      {
        AlertStyle = NSAlertStyle.Informational,
        MessageText = title,
        InformativeText = message
      };

      foreach (ButtonConfiguration button in buttons)
      {
        alert.AddButton(button.Text);
      }

      // RunModal returns NSAlertButtonReturn.First (1000) for the first added button, 1001 for the
      // second, and so on; subtracting gives the list index, e.g. 1001 - 1000 = 1 runs buttons[1].
      int index = (int)alert.RunModal() - (int)NSAlertButtonReturn.First;
      buttons[index].Action();
    });
  }

  public bool ShowConfirmQuitDialog()
  {
    var alert = new NSAlert
    {
      AlertStyle = NSAlertStyle.Warning,
      MessageText = Resources.ConfirmQuitSmartClient.Title,
      InformativeText = Resources.ConfirmQuitSmartClient.Message
    };
    alert.AddButton(Resources.YesButton);
    alert.AddButton(Resources.NoButton);

    // Yes is added first, so only Yes makes this true.
    return alert.RunModal() == (int)NSAlertButtonReturn.First;
  }

  public FileInfo? ShowSaveFileDialog(string fileName, string extension)
  {
    fileName.ThrowIfNull(nameof(fileName));
    extension.ThrowIfNull(nameof(extension));
    FileInfo? file = null;
    // InvokeOnMainThread waits for the block to finish, so file is set before it is returned.
    appDelegate.InvokeOnMainThread(() =>
    {
      const NSSearchPathDirectory desktopFolder = NSSearchPathDirectory.DesktopDirectory;
      const bool expandTilde = true;
      string[] folders = NSSearchPath.GetDirectories(desktopFolder, NSSearchPathDomain.All, expandTilde);
      // Uses the first desktop folder found, and "/" when the search gives nothing or an empty
      // path.
      var defaultDirectory = folders.Length != 0 && !string.IsNullOrEmpty(folders[0]) ? folders[0] : "/";

      NSSavePanel panel = new()
      {
        AllowedFileTypes = [extension.Replace(".", string.Empty)],
        DirectoryUrl = new NSUrl(defaultDirectory),
        Prompt = Resources.StatusView.Diagnostic.SavePanelSaveButton,
        NameFieldStringValue = fileName
      };
      int modalResponse = (int)panel.RunModal();
      // Cancel, or a URL that is not a file URL, yields null.
      file = modalResponse == (int)NSModalResponse.OK && panel.Url.IsFileUrl
        ? (panel.Url.Path?.IfNotNull(path => new FileInfo(path))!)
        : null;
    });
    return file;
  }

  /// <summary>
  /// Closes both slots directly on the calling thread.
  /// </summary>
  public void Dispose()
  {
    this.CloseActiveWindow();
    this.CloseActiveAuxiliaryWindow();
  }

  [SuppressMessage("Reliability", "CA2000", Justification = "Disposed in CloseActiveWindow")]
  private void SwitchWindow(string identifier, bool putWindowOnTop)
  {
    this.CloseActiveWindow();
    // The cast requires the storyboard scene to be a window controller whose content view
    // controller implements IUnityContainerAcceptor.
    this.windowController = (NSWindowController)this.storyboard.InstantiateControllerWithIdentifier(identifier);
    (this.windowController.ContentViewController as IUnityContainerAcceptor)!.Accept(this.container);

    if (putWindowOnTop)
    {
      this.PutWindowOnTop();
    }
  }

  [SuppressMessage("Reliability", "CA2000", Justification = "Disposed in CloseActiveAuxiliaryWindow")]
  private void SwitchAuxiliaryWindow(string identifier)
  {
    this.CloseActiveAuxiliaryWindow();
    this.auxiliaryWindowController = (NSWindowController)this.storyboard.InstantiateControllerWithIdentifier(identifier);
    (this.auxiliaryWindowController.ContentViewController as IUnityContainerAcceptor)!.Accept(this.container);

    this.PutAuxiliaryWindowOnTop();
  }

  private void PutWindowOnTop()
  {
    this.windowController?.ShowWindow(null);
    // The app is activated even while another app is frontmost, and all its windows come forward
    // with the new one.
    NSRunningApplication.GetRunningApplication(Environment.ProcessId).Activate(
      NSApplicationActivationOptions.ActivateIgnoringOtherApps |
      NSApplicationActivationOptions.ActivateAllWindows);
  }

  private void PutAuxiliaryWindowOnTop()
  {
    this.auxiliaryWindowController?.ShowWindow(null);
    // Same activation as PutWindowOnTop, applied to the auxiliary window.
    NSRunningApplication.GetRunningApplication(Environment.ProcessId).Activate(
      NSApplicationActivationOptions.ActivateIgnoringOtherApps |
      NSApplicationActivationOptions.ActivateAllWindows);
  }

  private void CloseActiveWindow()
  {
    // Empty slot: nothing to close, which lets this run before every switch and in Dispose.
    if (this.windowController is null)
    {
      return;
    }

    if (this.windowController.Window is not null)
    {
      // The window is closed and disposed before its controller.
      this.windowController.Window.Close();
      this.windowController.Window.Dispose();
    }

    this.windowController.Close();
    this.windowController.Dispose();

    // Clearing the slot makes repeated calls no-ops and stops the next switch from closing a
    // disposed controller.
    this.windowController = null;
  }

  private void CloseActiveAuxiliaryWindow()
  {
    // Mirrors CloseActiveWindow for the auxiliary slot.
    if (this.auxiliaryWindowController is null)
    {
      return;
    }

    if (this.auxiliaryWindowController.Window is not null)
    {
      this.auxiliaryWindowController.Window.Close();
      this.auxiliaryWindowController.Window.Dispose();
    }

    this.auxiliaryWindowController.Close();
    this.auxiliaryWindowController.Dispose();

    this.auxiliaryWindowController = null;
  }
}
