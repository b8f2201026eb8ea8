using UserNotifications;

namespace FenriVo.SmartClientMac.Helpers.Notifications;

/// <summary>
/// Represents a user notification category that can be registered with @UserNotifications.UNUserNotificationCenter
/// </summary>
internal interface IUserNotificationCategory
{
    /// <summary>
    /// Gets the identifier of the category.
    /// The identifier is used to reference the category in notification requests.
    /// </summary>
    CategoryIdentifier CategoryIdentifier { get; }
    
    /// <summary>
    /// Initializes the category.
    /// </summary>
    /// <returns>The initialized <see cref="UNNotificationCategory"/>.</returns>
    UNNotificationCategory Initialize();
    
    /// <summary>
    /// Handles the user's response to a notification in this category; the notification identifier
    /// may be null.
    /// </summary>
    Task HandleNotificationResponseAsync(string? notificationIdentifier, string actionIdentifier);
}
