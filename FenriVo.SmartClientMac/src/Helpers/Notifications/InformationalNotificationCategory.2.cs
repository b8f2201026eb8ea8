/*
 * Defines the notification category for plain informational messages, whose only action is
 * dismiss. Its Initialize result is registered with the center by NotificationManager, which also
 * routes user responses back here. CreateUpdateCompletedNotification builds the update-completed
 * message and passes it to that manager, which either delivers it or queues it until delivery is
 * active.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class InformationalNotificationCategory : IUserNotificationCategory
{
    /// <summary>
    /// The same string is registered as the action in Initialize and matched in
    /// HandleNotificationResponseAsync, so both stay in step.
    /// </summary>
    private const string DismissAction = "dismissAction";

    private readonly NotificationManager notificationManager;
    private readonly NLog.ILogger logger;

    public InformationalNotificationCategory(NotificationManager notificationManager, NLog.ILogger logger)
    {
        this.notificationManager = notificationManager;
        this.logger = logger;
    }

    /// <summary>
    /// A new identifier object is made on each read; NotificationManager compares it with == to
    /// find the category for a response.
    /// </summary>
    public CategoryIdentifier CategoryIdentifier => new CategoryIdentifier("SmartClientInformationalNotification");

    public UserNotifications.UNNotificationCategory Initialize()
    {
        // The button label comes from the update-available resource set.
        UserNotifications.UNNotificationAction dismissAction = UserNotifications.UNNotificationAction.FromIdentifier(DismissAction, FenriVo.SmartClient.Shared.Resources.UserNotifications.UpdateAvailable.DismissAction, UserNotifications.UNNotificationActionOptions.None);

        return UserNotifications.UNNotificationCategory.FromIdentifier(CategoryIdentifier.Value, new[] { dismissAction }, [], UserNotifications.UNNotificationCategoryOptions.None);
    }

    public Task HandleNotificationResponseAsync(string notificationIdentifier, string actionIdentifier)
    {
        // Any other action identifier is ignored without logging.
        if (actionIdentifier == DismissAction)
        {
            this.logger.Info("User has dismissed the update notification.");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Fixed identifier, so every update-completed notification is sent with the same request
    /// identifier.
    /// </summary>
    private static readonly NotificationIdentifier SmartClientMacUpdateCompletedNotificationIdentifier = new NotificationIdentifier("SmartClientMacUpdateCompleted");
    public void CreateUpdateCompletedNotification(FenriVo.SmartClient.Shared.Logic.Configuration.SmartClientPackageVersion packageVersion)
    {
        // The version is appended to the title, e.g. package version 2.1.0 gives the resource
        // title followed by " - v2.1.0".
        var notification = new NotificationParameters(CategoryIdentifier, InformationalNotificationCategory.SmartClientMacUpdateCompletedNotificationIdentifier, new NotificationTitle(FenriVo.SmartClient.Shared.Resources.UserNotifications.UpdateCompleted.Title + " - v" + packageVersion.Value), new NotificationText(FenriVo.SmartClient.Shared.Resources.UserNotifications.UpdateCompleted.Body));
        this.notificationManager.CreateNotification(notification);
    }
}
