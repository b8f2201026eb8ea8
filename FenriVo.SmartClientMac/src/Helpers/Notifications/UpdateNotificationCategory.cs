/*
 * Prompts the user to install an update that the auto-update service reports without a silent
 * delay, and leaves delayed updates to SilentUpdateNotificationCategory. The constructor
 * subscribes to status changes. A change with a new version and no delay posts a notification
 * whose title carries the version and whose body is fixed text. It is tagged with this category so
 * it shows the update and dismiss buttons built in Initialize. The update button leads to
 * TryInstallUpdateAsync, and Dispose ends the subscription.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

using FenriVo.SmartClient.Shared.Logic.AutoUpdate;

/// <summary>
/// Prompts the user to install an update that has no silent delay set.
/// </summary>
internal sealed class UpdateNotificationCategory : IUserNotificationCategory, IDisposable
{
    /// <summary>
    /// These are shared by Initialize and HandleNotificationResponseAsync, so a button registered
    /// under one of these names is matched by the same name when pressed.
    /// </summary>
    private const string UpdateAction = "updateAction";
    private const string DismissAction = "dismissAction";

    private readonly NotificationManager notificationManager;
    private readonly NLog.ILogger logger;

    private readonly IAutoUpdateService autoUpdateService;

    public UpdateNotificationCategory(IAutoUpdateService autoUpdateService, NotificationManager notificationManager, NLog.ILogger logger)
    {
        this.autoUpdateService = autoUpdateService;
        this.notificationManager = notificationManager;
        this.logger = logger;
        // This subscription keeps the category alive through the service; Dispose removes it.
        this.autoUpdateService.AutoUpdateStatusChanged += AutoUpdateService_AutoUpdateStatusChanged;
    }

    /// <summary>
    /// This differs from the silent category's identifier, so each kind of notification shows its
    /// own pair of buttons.
    /// </summary>
    public CategoryIdentifier CategoryIdentifier => new CategoryIdentifier("SmartClientUpdateNotification");

    public UserNotifications.UNNotificationCategory Initialize()
    {
        UserNotifications.UNNotificationAction updateAction = UserNotifications.UNNotificationAction.FromIdentifier(UpdateAction, FenriVo.SmartClient.Shared.Resources.UserNotifications.UpdateAvailable.UpdateAction, UserNotifications.UNNotificationActionOptions.None);
        UserNotifications.UNNotificationAction dismissAction = UserNotifications.UNNotificationAction.FromIdentifier(DismissAction, FenriVo.SmartClient.Shared.Resources.UserNotifications.UpdateAvailable.DismissAction, UserNotifications.UNNotificationActionOptions.None);

        return UserNotifications.UNNotificationCategory.FromIdentifier(CategoryIdentifier.Value, [updateAction, dismissAction], [], UserNotifications.UNNotificationCategoryOptions.None);
    }

    public async Task HandleNotificationResponseAsync(string notificationIdentifier, string actionIdentifier)
    {
        // Unknown action identifiers, such as a plain tap, fall through with no effect.
        switch (actionIdentifier)
        {
            case UpdateAction:
                this.logger.Info("User has initiated notification action to install update.");
                await this.autoUpdateService.TryInstallUpdateAsync();
                break;
            // Dismissing makes no call to the update service; the only effect is the log line.
            case DismissAction:
                this.logger.Info("User has dismissed the update notification.");
                break;
        }
    }

    /// <summary>
    /// A fixed identifier means each new prompt replaces the earlier one in the notification
    /// center.
    /// </summary>
    private static readonly NotificationIdentifier NotificationIdentifier = new NotificationIdentifier("SmartClientMacUpdate");

    private void AutoUpdateService_AutoUpdateStatusChanged(object? sender, AutoUpdateStatusChangedEventArgs eventArgs)
    {
        try
        {
            // Notification is in charge only of prompting the user for the update
            if (eventArgs.SilentUpdateDelay.HasValue)
            {
                // For example, a status change with a ten-minute silent delay stops here and is
                // left to SilentUpdateNotificationCategory.
                return;
            }

            if (eventArgs.NewVersion != null)
            {
                this.logger.Info("Update is available.");
                // The title carries the version, e.g. "<title> - v2.0.1".
                var notification = new NotificationParameters(CategoryIdentifier, NotificationIdentifier, new NotificationTitle(SmartClient.Shared.Resources.UserNotifications.UpdateAvailable.Title + " - v" + eventArgs.NewVersion.Value), new NotificationText(SmartClient.Shared.Resources.UserNotifications.UpdateAvailable.Body));
                this.notificationManager.CreateNotification(notification);
                this.logger.Info("Notification on available update has been sent to the user.");
            }
            else
            {
                // A status change with neither a delay nor a new version ends here with only this
                // log line.
                this.logger.Info("Notification not sent because no update is available.");
            }
        }
        catch (Foundation.NSErrorException ex)
        {
            // Only NSErrorException is caught; other exceptions leave the handler and reach
            // whoever raised the event.
            this.logger.Error(ex, "Error sending notification to the user: " + ex.Message);
        }
    }

    /// <summary>
    /// Removes the handler added in the constructor, ending the subscription that keeps this
    /// category reachable from the service.
    /// </summary>
    public void Dispose() => this.autoUpdateService.AutoUpdateStatusChanged -= AutoUpdateService_AutoUpdateStatusChanged;
}
