/*
 * Offers the user an install-now or delay choice for an update that the auto-update service
 * reports with a silent install delay. The constructor subscribes to status changes. When a change
 * has both a delay and a new version, a notification tagged with this category's identifier is
 * posted, and the user's button press comes back through HandleNotificationResponseAsync, which
 * calls into the same service. Initialize builds the category, and its action identifiers must
 * match the ones the response handler switches on. Dispose ends the subscription.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

using FenriVo.SmartClient.Shared;
using FenriVo.SmartClient.Shared.Logic.AutoUpdate;

/// <summary>
/// Handles updates that install by themselves after a delay, letting the user install now or
/// postpone.
/// </summary>
internal sealed class SilentUpdateNotificationCategory : IUserNotificationCategory, IDisposable
{
    /// <summary>
    /// These two identifiers are shared by Initialize, which registers the buttons, and
    /// HandleNotificationResponseAsync, which matches the pressed button, so renaming one changes
    /// both sides.
    /// </summary>
    private const string UpdateNowAction = "updateNowAction";
    private const string DelayAction = "delayAction";

    private readonly NotificationManager notificationManager;
    private readonly NLog.ILogger logger;

    private readonly IAutoUpdateService autoUpdateService;

    public SilentUpdateNotificationCategory(IAutoUpdateService autoUpdateService, NotificationManager notificationManager, NLog.ILogger logger)
    {
        this.autoUpdateService = autoUpdateService;
        this.notificationManager = notificationManager;
        this.logger = logger;
        // This subscription keeps the category alive through the service; Dispose removes it.
        this.autoUpdateService.AutoUpdateStatusChanged += AutoUpdateService_AutoUpdateStatusChanged;
    }

    /// <summary>
    /// A new value object is built on each access, always with the same text, which links the
    /// registered category to the notifications posted below.
    /// </summary>
    public CategoryIdentifier CategoryIdentifier => new CategoryIdentifier("SmartClientSilentUpdateNotification");

    public UserNotifications.UNNotificationCategory Initialize()
    {
        UserNotifications.UNNotificationAction updateAction = UserNotifications.UNNotificationAction.FromIdentifier(UpdateNowAction, FenriVo.SmartClient.Shared.Resources.UserNotifications.SilentUpdateAvailable.UpdateNowAction, UserNotifications.UNNotificationActionOptions.None);
        UserNotifications.UNNotificationAction delayAction = UserNotifications.UNNotificationAction.FromIdentifier(DelayAction, FenriVo.SmartClient.Shared.Resources.UserNotifications.SilentUpdateAvailable.DelayAction, UserNotifications.UNNotificationActionOptions.None);

        return UserNotifications.UNNotificationCategory.FromIdentifier(CategoryIdentifier.Value, [updateAction, delayAction], [], UserNotifications.UNNotificationCategoryOptions.None);
    }

    public async Task HandleNotificationResponseAsync(string notificationIdentifier, string actionIdentifier)
    {
        // Unknown action identifiers, such as a plain tap, fall through with no effect.
        switch (actionIdentifier)
        {
            case UpdateNowAction:
                this.logger.Info("User has initiated notification action to install update now.");
                await this.autoUpdateService.TryInstallUpdateAsync();
                break;
            case DelayAction:
                this.logger.Info("User has initiated a delayed install of the update.");
                await this.autoUpdateService.DelayInstallAsync();
                break;
        }
    }

    /// <summary>
    /// This differs from the identifier UpdateNotificationCategory uses, so notifications from the
    /// two categories do not share an identifier.
    /// </summary>
    private static readonly NotificationIdentifier NotificationIdentifier = new("SmartClientMacSilentUpdate");

    /// <summary>
    /// This handles only status changes that carry a silent delay; the rest belong to
    /// UpdateNotificationCategory.
    /// </summary>
    private void AutoUpdateService_AutoUpdateStatusChanged(object? sender, AutoUpdateStatusChangedEventArgs eventArgs)
    {
        // Only NSErrorException is caught; any other exception leaves this handler and reaches the
        // code that raised the event.
        try
        {
            if (!eventArgs.SilentUpdateDelay.HasValue)
            {
                return;
            }

            // When a delay is set but there is no new version, nothing is posted and only a log
            // line is written.
            if (eventArgs.NewVersion != null)
            {
                this.logger.Info("Update is available for automatic silent install.");
                // "%d" in the body is replaced by whole minutes with the resource culture, e.g. a
                // delay of 90.4 minutes gives "90".
                var notification = new NotificationParameters(CategoryIdentifier, NotificationIdentifier, new NotificationTitle(FenriVo.SmartClient.Shared.Resources.UserNotifications.SilentUpdateAvailable.Title + " - v" + eventArgs.NewVersion.Value), new NotificationText(FenriVo.SmartClient.Shared.Resources.UserNotifications.SilentUpdateAvailable.Body.Replace("%d", eventArgs.SilentUpdateDelay.Value.TotalMinutes.ToString("0", Resources.Culture))));
                this.notificationManager.CreateNotification(notification);
                this.logger.Info("Notification on available update has been sent to the user.");
            }
            else
            {
                this.logger.Info("No update is available.");
            }
        }
        catch (Foundation.NSErrorException ex)
        {
            // After logging, the handler returns normally, so the failure goes no further than the
            // log.
            this.logger.Error(ex, "Error sending notification to the user: " + ex.Message);
        }
    }

    /// <summary>
    /// Removes the same handler the constructor added, so after this the category no longer reacts
    /// to status changes.
    /// </summary>
    public void Dispose() => this.autoUpdateService.AutoUpdateStatusChanged -= AutoUpdateService_AutoUpdateStatusChanged;
}
