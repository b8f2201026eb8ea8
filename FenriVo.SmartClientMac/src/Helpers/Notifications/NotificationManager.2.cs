/*
 * Owns the macOS user notification center. It becomes the center's delegate, asks permission to
 * show alerts, registers the three categories it creates, and routes user responses back to the
 * matching category. Notifications created before the authorization callback runs are held in a
 * queue. They are delivered once that callback activates delivery, whether or not permission was
 * granted. Each category receives this manager so it can post through CreateNotification.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

using FenriVo.SmartClient.Shared.Logic.AutoUpdate;

internal sealed class NotificationManager : UserNotifications.UNUserNotificationCenterDelegate, IDisposable
{
    private readonly System.Collections.Immutable.ImmutableList<IUserNotificationCategory> notificationCategories;
    private readonly NLog.ILogger logger;

    private readonly UserNotifications.UNUserNotificationCenter userNotificationCenter;

    /// <summary>
    /// Holds requests created before activation; it is drained once by ActivateNotifications.
    /// </summary>
    private readonly List<UserNotifications.UNNotificationRequest> queuedNotificationRequests = [];
    /// <summary>
    /// Becomes true only inside the authorization callback; until then AddNotificationRequest
    /// queues instead of delivering.
    /// </summary>
    private bool isActive;

    public NotificationManager(IAutoUpdateService autoUpdateService, NLog.ILogger logger)
    {
        // The categories are built before the logger and center fields are assigned, so the
        // manager they receive is not fully set up yet.
        this.UpdateNotificationCategory = new UpdateNotificationCategory(autoUpdateService, this, logger);
        this.InformationalNotificationCategory = new InformationalNotificationCategory(this, logger);
        this.SilentUpdateNotificationCategory = new SilentUpdateNotificationCategory(autoUpdateService, this, logger);

        this.notificationCategories = [this.UpdateNotificationCategory, this.InformationalNotificationCategory, this.SilentUpdateNotificationCategory];
        this.logger = logger;
        this.userNotificationCenter = UserNotifications.UNUserNotificationCenter.Current;
        // As delegate, the center calls DidReceiveNotificationResponse on this object when the
        // user acts on a notification.
        this.userNotificationCenter.Delegate = this;
        InitializeUserNotificationCenter();
    }

    public UpdateNotificationCategory UpdateNotificationCategory { get; }

    public InformationalNotificationCategory InformationalNotificationCategory { get; }

    public SilentUpdateNotificationCategory SilentUpdateNotificationCategory { get; }

    /// <summary>
    /// Overrides a platform callback, hence async void. completionAction runs after the category
    /// handler finishes, or right away when no category matches.
    /// </summary>
    public override async void DidReceiveNotificationResponse(UserNotifications.UNUserNotificationCenter center, UserNotifications.UNNotificationResponse response, System.Action completionAction)
    {
        this.logger.Info("Received Notification Response.");

        var responseCategoryIdentifier = new CategoryIdentifier(response.Notification.Request.Content.CategoryIdentifier);
        // Matching uses the category string carried in the delivered content, which
        // CreateNotification copies from NotificationParameters.
        IUserNotificationCategory? category = this.notificationCategories.FirstOrDefault(category => responseCategoryIdentifier == category.CategoryIdentifier);
        if (category is not null)
        {
            await category.HandleNotificationResponseAsync(response.Notification.Request.Identifier, response.ActionIdentifier.ToString());
        }
        else
        {
            this.logger.Warn($"Received notification response for unknown notification category {responseCategoryIdentifier}");
        }

        completionAction();
    }

    public void CreateNotification(NotificationParameters notificationParameters)
    {
        var content = new UserNotifications.UNMutableNotificationContent
        {
            Title = notificationParameters.Title.Value,
            Body = notificationParameters.Text.Value,
            Sound = UserNotifications.UNNotificationSound.Default,
            CategoryIdentifier = notificationParameters.CategoryIdentifier.Value
        };

        // A null trigger asks the center to deliver the notification right away.
        UserNotifications.UNNotificationRequest notificationRequest = UserNotifications.UNNotificationRequest.FromIdentifier(notificationParameters.NotificationIdentifier.Value, content, null!);
        this.AddNotificationRequest(notificationRequest);
    }

    void IDisposable.Dispose()
    {
        // Only categories implementing IDisposable are disposed; the as cast yields null for the
        // others, which are filtered out.
        foreach (IDisposable categoryDisposable in this.notificationCategories.Select(category => category as IDisposable).Where(category => category is not null))
        {
            categoryDisposable.Dispose();
        }

        this.userNotificationCenter?.Dispose();
        base.Dispose();
    }

    private void InitializeUserNotificationCenter()
    {
        // Request permission to display banners
        this.userNotificationCenter.RequestAuthorization(UserNotifications.UNAuthorizationOptions.Alert, (granted, error) =>
        {
            if (granted)
            {
                this.logger.Info("Permission to send notifications has been granted.");
            }
            else
            {
                this.logger.Warn("Permission to send notifications has been denied: " + error?.DebugDescription);
            }

            // Categories are registered and delivery activated regardless of the permission
            // outcome, so queued requests are still sent after a denial.
            this.userNotificationCenter.SetNotificationCategories(new Foundation.NSSet<UserNotifications.UNNotificationCategory>([.. this.notificationCategories.Select(category => category.Initialize())]));
            ActivateNotifications();
        });
    }

    private void AddNotificationRequest(UserNotifications.UNNotificationRequest notificationRequest)
    {
        // Before activation the request is only stored; ActivateNotifications later calls this
        // method again for each stored one.
        if (this.isActive)
        {
            // Deliver the notification.
            this.userNotificationCenter.AddNotificationRequest(notificationRequest, error =>
            {
                if (error is not null)
                {
                    this.logger.Error($"Notification {notificationRequest.Content.CategoryIdentifier}/{notificationRequest.Identifier} could not be delivered to the notification center: {error.DebugDescription}.");
                }
                else
                {
                    this.logger.Info($"Notification {notificationRequest.Content.CategoryIdentifier}/{notificationRequest.Identifier} delivered to the notification center successfully.");
                }
            });
        }
        else
        {
            this.queuedNotificationRequests.Add(notificationRequest);
        }
    }

    private void ActivateNotifications()
    {
        if (!this.isActive)
        {
            // The flag is set before draining so each call back into AddNotificationRequest
            // delivers instead of adding to the list being enumerated.
            this.isActive = true;
            foreach (UserNotifications.UNNotificationRequest notificationRequest in this.queuedNotificationRequests)
            {
                AddNotificationRequest(notificationRequest);
            }

            // The list is cleared only after the loop, since changing it during foreach would
            // throw.
            this.queuedNotificationRequests.Clear();
        }
    }
}
