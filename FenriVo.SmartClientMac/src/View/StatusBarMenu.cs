/*
 * Builds the app's menu-bar icon and menu and keeps them in step with the main view model. Four
 * view-model events are handled, each moved onto the main thread. They refresh the icon, chosen
 * from online state and update availability, and the About/Connect visibility. At construction a
 * background task fetches the help link from the resource catalog; the Help item uses whatever
 * link has arrived by then or shows an alert. Dispose detaches the same four handlers.
 */
using System.Diagnostics.CodeAnalysis;
using AppKit;
using Foundation;
using FenriVo.SmartClient.Shared;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.View;

using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

internal sealed class StatusBarMenu : IDisposable
{
  /// <summary>
  /// Image names passed to NSImage.ImageNamed, one per combination of online and update-available.
  /// </summary>
  private const string OfflineIconName = "OfflineIcon";
  private const string OnlineIconName = "OnlineIcon";
  private const string OfflineIconNameWithUpdateSuffix = "OfflineIconWithUpdate";
  private const string OnlineIconNameWithUpdateSuffix = "OnlineIconWithUpdate";

  /// <summary>
  /// Fetches the help link in the background so building the menu does not wait on it.
  /// </summary>
  private readonly Task helpUriRetrievalTask;
  private readonly AppDelegate appDelegate;
  private readonly IDialogs dialogs;
  private readonly IMainViewModel mainViewModel;
  private readonly CancellationToken cancellationToken;
  private readonly IPeerAuthorizationService peerAuthorizationService;

  private NSStatusBar? statusBar;
  private NSStatusItem? statusBarItem;
  private NSMenuItem? aboutMenuItem;
  private NSMenuItem? connectMenuItem;
  /// <summary>
  /// Written by the background task and read on Help clicks; stays null until the fetch succeeds,
  /// and also when the catalog has no link.
  /// </summary>
  private Uri? smartClientHelpUri;

  public StatusBarMenu(
    AppDelegate appDelegate,
    IDialogs dialogs,
    IPeerAuthorizationService peerAuthorizationService,
    IMainViewModel mainViewModel,
    IResourceCatalogService resourceCatalogService,
    CancellationToken cancellationToken)
  {
    appDelegate.ThrowIfNull(nameof(appDelegate));
    dialogs.ThrowIfNull(nameof(dialogs));
    peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
    mainViewModel.ThrowIfNull(nameof(mainViewModel));
    resourceCatalogService.ThrowIfNull(nameof(resourceCatalogService));

    this.appDelegate = appDelegate;
    this.dialogs = dialogs;
    this.peerAuthorizationService = peerAuthorizationService;
    this.mainViewModel = mainViewModel;
    this.cancellationToken = cancellationToken;

    // Cancellation inside the fetch is swallowed so the task ends quietly; any other exception
    // leaves the task faulted and the help link null.
    this.helpUriRetrievalTask = Task.Run(
      async () =>
      {
        try
        {
          IResourceCatalog? catalog = await resourceCatalogService.FindResourceCatalogAsync(cancellationToken);
          this.smartClientHelpUri = catalog?.HelpLink;
        }
        catch (OperationCanceledException)
        {
          // ignored
        }
      }, cancellationToken);

    this.CreateSmartClientStatusBarMenu();
  }

  public void Dispose()
  {
    // Detaches the four handlers attached while building the menu.
    this.mainViewModel.RegistrationStatus.ValueChanged -= RegistrationStatus_ValueChanged;
#pragma warning disable CA1416
    this.mainViewModel.HasAccessToken.PropertyChanged -= HasAccessToken_PropertyChanged;
#pragma warning restore CA1416
    this.mainViewModel.IsUpdateAvailable.ValueChanged -= IsUpdateAvailable_ValueChanged;
    this.mainViewModel.IsEmergencyMode.ValueChanged -= IsEmergencyMode_ValueChanged;
    // Task.Dispose throws on a task that has not completed, so a fetch still running is left
    // alone.
    if (this.helpUriRetrievalTask?.IsCompleted == true)
    {
      this.helpUriRetrievalTask.Dispose();
    }
  }

  private void CreateSmartClientStatusBarMenu()
  {
    this.statusBar = NSStatusBar.SystemStatusBar;
    this.mainViewModel.RegistrationStatus.ValueChanged += RegistrationStatus_ValueChanged;
    this.mainViewModel.IsUpdateAvailable.ValueChanged += IsUpdateAvailable_ValueChanged;
    this.mainViewModel.IsEmergencyMode.ValueChanged += IsEmergencyMode_ValueChanged;

    this.statusBarItem = this.statusBar.CreateStatusItem(NSStatusItemLength.Variable);
    this.statusBarItem.Menu = new NSMenu(Resources.StatusBarTooltip);

    // Only needs statusBarItem, created just above, so it can run before the menu items exist.
    this.RefreshSmartClientStatusIcon();

    this.aboutMenuItem = new NSMenuItem(Resources.StatusBarMenu.About);
    this.aboutMenuItem.Activated += (_, _) =>
    {
      this.dialogs.ShowStatusView();
    };
    this.statusBarItem.Menu.AddItem(this.aboutMenuItem);

    this.connectMenuItem = new NSMenuItem(Resources.StatusBarMenu.Connect);
    this.connectMenuItem.Activated += async (_, _) =>
    {
      // The token is discarded; the menu changes only through the HasAccessToken handler.
      _ = await this.peerAuthorizationService.GetAccessTokenAsync(this.cancellationToken);
    };
    this.statusBarItem.Menu.AddItem(this.connectMenuItem);

    // Subscribed and refreshed only after both About and Connect exist, because RefreshMenu
    // dereferences them with the null-forgiving operator.
    this.mainViewModel.HasAccessToken.PropertyChanged += HasAccessToken_PropertyChanged;
    this.RefreshMenu();

    NSMenuItem helpMenuItem = new(Resources.StatusBarMenu.Help);
    helpMenuItem.Activated += HelpMenuItem_Activated;
    this.statusBarItem.Menu.AddItem(helpMenuItem);

    NSMenuItem quitMenuItem = new(Resources.StatusBarMenu.Quit);
    quitMenuItem.Activated += (_, _) =>
    {
      this.appDelegate.Terminate(showConfirmQuitDialog: false);
    };
    // Lower-case "q" gives Cmd-Q without Shift; quitting from here skips the confirmation dialog.
    quitMenuItem.KeyEquivalent = "q";
    this.statusBarItem.Menu.AddItem(quitMenuItem);
  }

  private void IsEmergencyMode_ValueChanged(object? sender, FenriVo.ViewModel.ComponentModel.ValueChangedEventArgs<bool> e)
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      this.RefreshSmartClientStatusIcon();
    });
  }

  private void HasAccessToken_PropertyChanged(object? sender, PropertyChangedEventArgs e)
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      // Only the access-token change affects both the menu items and the icon; the other events
      // touch only the icon.
      this.RefreshMenu();
      this.RefreshSmartClientStatusIcon();
    });
  }

  private void RegistrationStatus_ValueChanged(object? sender, FenriVo.ViewModel.ComponentModel.ValueChangedEventArgs<RegistrationStatus> e)
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      this.RefreshSmartClientStatusIcon();
    });
  }

  private void IsUpdateAvailable_ValueChanged(object? sender, FenriVo.ViewModel.ComponentModel.ValueChangedEventArgs<bool> e)
  {
    this.appDelegate.InvokeOnMainThread(() =>
    {
      this.RefreshSmartClientStatusIcon();
    });
  }

  private void HelpMenuItem_Activated(object? sender, EventArgs e)
  {
    // The link is missing while the fetch is still running, after it failed, or when the catalog
    // gives none.
    if (this.smartClientHelpUri is null)
    {
      this.dialogs.ShowAlert(Resources.StatusBarMenu.NoHelpAvailableDialog.Title, Resources.StatusBarMenu.NoHelpAvailableDialog.Message);
      return;
    }

    NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(this.smartClientHelpUri.AbsoluteUri));
  }

  private void RefreshMenu()
  {
    bool hasAccessToken = this.mainViewModel.HasAccessToken.Value;
    // Exactly one of About and Connect is visible: About with a token, Connect without.
    this.aboutMenuItem!.Hidden = !hasAccessToken;
    this.connectMenuItem!.Hidden = hasAccessToken;
  }

  private void RefreshSmartClientStatusIcon()
  {
    // Online means a token and no emergency mode; e.g. a token with emergency mode and an update
    // gives offline-with-update.
    var smartClientStatusIconName = this.GetIconName(
      this.mainViewModel.HasAccessToken.Value && !this.mainViewModel.IsEmergencyMode.Value,
      this.mainViewModel.IsUpdateAvailable.Value);

    this.statusBarItem!.Button!.Image = NSImage.ImageNamed(smartClientStatusIconName);
  }

  [SuppressMessage("Style", "IDE0072:Add missing cases")]
  [SuppressMessage("Style", "IDE0066:Convert switch statement to expression")]
  private string GetIconName(
    bool isOnline,
    bool isUpdateAvailable)
  {
    if (isOnline && !isUpdateAvailable)
    {
      return OnlineIconName;
    }

    if (isOnline && isUpdateAvailable)
    {
      return OnlineIconNameWithUpdateSuffix;
    }

    if (!isOnline && !isUpdateAvailable)
    {
      return OfflineIconName;
    }

    // Reached only when offline with an update available, the last of the four combinations.
    return OfflineIconNameWithUpdateSuffix;
  }
}
