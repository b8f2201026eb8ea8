/*
 * Links the app to the macOS notification center. It creates the three notification categories,
 * becomes the center's delegate and asks for alert permission. Notifications created before the
 * permission callback arrives are queued. Once that callback has registered all categories,
 * ActivateNotifications sends the queue, and later requests go straight to the center. User
 * responses come back through DidReceiveNotificationResponse and are forwarded to the category
 * with the matching identifier.
 */
using NLog;
using FenriVo.SmartClient.Shared.Logic.AutoUpdate;

namespace FenriVo.SmartClientMac.Helpers.Notifications;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Foundation;
using UserNotifications;

internal sealed class NotificationManager : UNUserNotificationCenterDelegate, IDisposable
{
    /// <summary>
    /// Each category receives this manager so it can call CreateNotification. The logger field is
    /// assigned before InitializeUserNotificationCenter, whose callback logs.
    /// </summary>
    public NotificationManager(IAutoUpdateService autoUpdateService, ILogger logger)
    {
        UpdateNotificationCategory = new UpdateNotificationCategory(autoUpdateService, this, logger);
        InformationalNotificationCategory = new InformationalNotificationCategory(this, logger);
        SilentUpdateNotificationCategory = new SilentUpdateNotificationCategory(autoUpdateService, this, logger);

        notificationCategories =
        [
            UpdateNotificationCategory,
            InformationalNotificationCategory,
            SilentUpdateNotificationCategory
        ];

        this.logger = logger;

        userNotificationCenter = UNUserNotificationCenter.Current;
        userNotificationCenter.Delegate = this;
        
        InitializeUserNotificationCenter();
    }

    public UpdateNotificationCategory UpdateNotificationCategory { get; }
    
    public InformationalNotificationCategory InformationalNotificationCategory { get; }
    
    public SilentUpdateNotificationCategory SilentUpdateNotificationCategory { get; }

    /// <summary>
    /// The category is found by comparing the response's category identifier with each registered
    /// one through CategoryIdentifier equality; an unknown category is only logged.
    /// completionAction runs after the handler's task finishes, which tells the system the response
    /// has been processed.
    /// </summary>
    public override async void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionAction)
    {
        logger.Info("Received Notification Response.");

        var responseCategoryIdentifier = new CategoryIdentifier(response.Notification.Request.Content.CategoryIdentifier);

        var notificationCategory = notificationCategories.FirstOrDefault(category => responseCategoryIdentifier == category.CategoryIdentifier);

        if (notificationCategory is not null)
        {
            await notificationCategory.HandleNotificationResponseAsync(response.Notification.Request.Identifier, response.ActionIdentifier.ToString());
        }
        else
        {
            logger.Warn($"Received notification response for unknown notification category {responseCategoryIdentifier}");
        }

        completionAction();
    }
    
    

    /// <summary>
    /// The request has no trigger, so the center presents it as soon as it is added. Its category
    /// identifier later routes the user's response.
    /// </summary>
    public void CreateNotification(NotificationParameters notificationParameters)
    {
        var updateNotificationContent = new UNMutableNotificationContent
        {
            Title = notificationParameters.Title.Value,
            Body = notificationParameters.Text.Value,
            Sound = UNNotificationSound.Default,
            CategoryIdentifier = notificationParameters.CategoryIdentifier.Value
        };

        var updateNotificationRequest = UNNotificationRequest.FromIdentifier(
            notificationParameters.NotificationIdentifier.Value,
            updateNotificationContent,
            trigger: null
        );

        AddNotificationRequest(updateNotificationRequest);
    }
    
    /// <summary>
    /// Only categories that implement IDisposable are disposed, followed by the center reference
    /// and the delegate base object.
    /// </summary>
    void IDisposable.Dispose()
    {
        foreach (var category in notificationCategories.Select(category => category as IDisposable).Where(category => category is not null))
        {
            category!.Dispose();
        }

        userNotificationCenter?.Dispose();

        base.Dispose();
    }
    
    /// <summary>
    /// Categories are registered and notifications activated whether or not permission was granted,
    /// so queued requests reach the center even when alerts are denied.
    /// </summary>
    private void InitializeUserNotificationCenter()
    {
        userNotificationCenter.RequestAuthorization(
            options: UNAuthorizationOptions.Alert,
            completionHandler: (granted, error) =>
            {
                if (granted)
                {
                    logger.Info("Permission to send notifications has been granted.");
                }
                else
                {
                    logger.Warn("Permission to send notifications has been denied: " + error?.DebugDescription);
                }

                // Even if no notification were requested, they need to be initialized so that action handlers are attached
                userNotificationCenter.SetNotificationCategories(new NSSet<UNNotificationCategory>(notificationCategories.Select(category => category.Initialize()).ToArray()));
                ActivateNotifications();
            }
        );
    }

    /// <summary>
    /// Before activation the request is only stored. After activation, the delivery result arrives
    /// asynchronously and is only logged.
    /// </summary>
    private void AddNotificationRequest(UNNotificationRequest notificationRequest)
    {
        if (isActive)
        {
            userNotificationCenter.AddNotificationRequest(notificationRequest, error =>
            {
                if (error is not null)
                {
                    logger.Error($"Notification {notificationRequest.Content.CategoryIdentifier}/{notificationRequest.Identifier} could not be delivered to the notification center: {error.DebugDescription}.");
                }
                else
                {
                    logger.Info($"Notification {notificationRequest.Content.CategoryIdentifier}/{notificationRequest.Identifier} delivered to the notification center successfully.");
                }
            });
        }
        else
        {
            queuedNotificationRequests.Add(notificationRequest);
        }
    }
    
    /// <summary>
    /// isActive is set before the loop, so each queued request goes to the center instead of back
    /// into the list being iterated. The list is cleared afterwards, and a second call does
    /// nothing.
    /// </summary>
    private void ActivateNotifications()
    {
        if (isActive == false)
        {
            isActive = true;

            foreach (var notificationRequest in queuedNotificationRequests)
            {
                AddNotificationRequest(notificationRequest);
            }
            
            queuedNotificationRequests.Clear();
        }
    }

    private readonly ImmutableList<IUserNotificationCategory> notificationCategories;
    private readonly ILogger logger;
    
    private readonly UNUserNotificationCenter userNotificationCenter;
    
    private readonly List<UNNotificationRequest> queuedNotificationRequests = [];
    private bool isActive;
}
