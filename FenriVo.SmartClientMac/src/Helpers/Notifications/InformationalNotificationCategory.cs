/*
 * Defines the category for informational notifications, such as the update-completed message.
 * NotificationManager registers it by calling Initialize. It routes user responses that carry this
 * category's identifier to HandleNotificationResponseAsync. CreateUpdateCompletedNotification
 * builds the content and passes it back to the manager for delivery.
 */
using NLog;
using FenriVo.SmartClient.Shared;
using FenriVo.SmartClient.Shared.Logic.Configuration;

namespace FenriVo.SmartClientMac.Helpers.Notifications;

using System.Threading.Tasks;
using UserNotifications;

internal sealed class InformationalNotificationCategory : IUserNotificationCategory
{
    private const string DismissAction = "dismissAction";

    private readonly NotificationManager notificationManager;
    private readonly ILogger logger;
    
    public InformationalNotificationCategory(NotificationManager notificationManager, ILogger logger)
    {
        this.notificationManager = notificationManager;
        this.logger = logger;
    }

    public CategoryIdentifier CategoryIdentifier => new("SmartClientInformationalNotification");

    /// <summary>
    /// The category offers one action, labelled with the dismiss text from the update-available
    /// resources.
    /// </summary>
    public UNNotificationCategory Initialize()
    {
        var dismissAction = UNNotificationAction.FromIdentifier(
            actionIdentifier: DismissAction,
            title: Resources.UserNotifications.UpdateAvailable.DismissAction,
            options: UNNotificationActionOptions.None
        );

        return UNNotificationCategory.FromIdentifier(
            identifier: CategoryIdentifier.Value,
            actions: [dismissAction],
            intentIdentifiers: [],
            options: UNNotificationCategoryOptions.None
        );
    }


    /// <summary>
    /// Only the dismiss action is logged; any other action, including a plain tap, completes
    /// without effect.
    /// </summary>
    public Task HandleNotificationResponseAsync(string? notificationIdentifier, string actionIdentifier)
    {
        if (actionIdentifier == DismissAction)
        {
            logger.Info("User has dismissed the update notification.");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The title appends ' - v' and the version, so version 1.2.3 gives '&lt;title&gt; - v1.2.3'.
    /// The notification identifier is fixed, so a later request replaces the earlier one in the
    /// notification center.
    /// </summary>
    public void CreateUpdateCompletedNotification(SmartClientPackageVersion packageVersion)
    {
        var updateNotificationParameters = new NotificationParameters(CategoryIdentifier,
            SmartClientMacUpdateCompletedNotificationIdentifier,
            new NotificationTitle(Resources.UserNotifications.UpdateCompleted.Title + " - v" + packageVersion.Value),
            new NotificationText(Resources.UserNotifications.UpdateCompleted.Body));

        notificationManager.CreateNotification(updateNotificationParameters);
    }

    private static readonly NotificationIdentifier SmartClientMacUpdateCompletedNotificationIdentifier =
        new("SmartClientMacUpdateCompleted");
}
