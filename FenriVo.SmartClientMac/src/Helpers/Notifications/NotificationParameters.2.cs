/*
 * Holds the category, request identifier, title and text that CreateNotification turns into a
 * platform request.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class NotificationParameters
{
    public NotificationParameters(CategoryIdentifier categoryIdentifier, NotificationIdentifier notificationIdentifier, NotificationTitle title, NotificationText text)
    {
        this.CategoryIdentifier = categoryIdentifier;
        this.NotificationIdentifier = notificationIdentifier;
        this.Title = title;
        this.Text = text;
    }

    /// <summary>
    /// Compared against registered categories to route user responses.
    /// </summary>
    public CategoryIdentifier CategoryIdentifier { get; }

    public NotificationIdentifier NotificationIdentifier { get; }

    public NotificationTitle Title { get; }

    public NotificationText Text { get; }
}
