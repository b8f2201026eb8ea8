/*
 * Bundles what CreateNotification needs: the category that will handle responses, the request
 * identifier, and the title and body shown to the user.
 */
namespace FenriVo.SmartClientMac.Helpers.Notifications;

internal sealed class NotificationParameters
{
    public NotificationParameters(CategoryIdentifier categoryIdentifier, NotificationIdentifier notificationIdentifier, NotificationTitle title, NotificationText text)
    {
        CategoryIdentifier = categoryIdentifier;
        NotificationIdentifier = notificationIdentifier;
        Title = title;
        Text = text;
    }

    public CategoryIdentifier CategoryIdentifier { get; }
    public NotificationIdentifier NotificationIdentifier { get; }
    public NotificationTitle Title { get; }
    public NotificationText Text { get; }
}
