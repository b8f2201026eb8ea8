// Stand-in for the macOS UserNotifications framework: the notification center prints each
// notification it is given and keeps it, with the registered categories, so that the "notify"
// command can answer it through the center's delegate.
using Foundation;
using ObjCRuntime;

namespace UserNotifications;

[Flags]
public enum UNAuthorizationOptions
{
  Alert = 4,
}

[Flags]
public enum UNNotificationActionOptions
{
  None = 0,
}

[Flags]
public enum UNNotificationCategoryOptions
{
  None = 0,
}

public class UNNotificationSound : NSObject
{
  public static UNNotificationSound Default { get; } = new();
}

public class UNNotificationContent : NSObject
{
  public string Title { get; set; } = string.Empty;

  public string Body { get; set; } = string.Empty;

  public UNNotificationSound Sound { get; set; }

  public string CategoryIdentifier { get; set; } = string.Empty;
}

public class UNMutableNotificationContent : UNNotificationContent
{
}

public class UNNotificationTrigger : NSObject
{
}

public class UNNotificationRequest : NSObject
{
  public string Identifier { get; private init; }

  public UNNotificationContent Content { get; private init; }

  public UNNotificationTrigger Trigger { get; private init; }

  public static UNNotificationRequest FromIdentifier(string identifier, UNNotificationContent content, UNNotificationTrigger trigger) =>
    new() { Identifier = identifier, Content = content, Trigger = trigger };
}

public class UNNotificationAction : NSObject
{
  public string Identifier { get; private init; }

  public string Title { get; private init; }

  public static UNNotificationAction FromIdentifier(string actionIdentifier, string title, UNNotificationActionOptions options) =>
    new() { Identifier = actionIdentifier, Title = title };
}

public class UNNotificationCategory : NSObject
{
  public string Identifier { get; private init; }

  public UNNotificationAction[] Actions { get; private init; }

  /// <summary>
  /// The intent identifiers and options are dropped in this stub, so the category keeps only its
  /// identifier and actions.
  /// </summary>
  public static UNNotificationCategory FromIdentifier(string identifier, UNNotificationAction[] actions, string[] intentIdentifiers, UNNotificationCategoryOptions options) =>
    new() { Identifier = identifier, Actions = actions };
}

public class UNNotification(UNNotificationRequest request) : NSObject
{
  public UNNotificationRequest Request { get; } = request;
}

public class UNNotificationResponse(UNNotification notification, string actionIdentifier) : NSObject
{
  public UNNotification Notification { get; } = notification;

  public string ActionIdentifier { get; } = actionIdentifier;
}

public class UNUserNotificationCenterDelegate : NSObject
{
  public virtual void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler)
  {
    completionHandler();
  }
}

public class UNUserNotificationCenter : NSObject
{
  private readonly Dictionary<string, UNNotificationRequest> delivered = [];
  private UNNotificationCategory[] categories = [];

  public static UNUserNotificationCenter Current { get; } = new();

  public UNUserNotificationCenterDelegate Delegate { get; set; }

  /// <summary>The user of the stand-in always allows notifications.</summary>
  public void RequestAuthorization(UNAuthorizationOptions options, Action<bool, NSError> completionHandler) => completionHandler(true, null);

  public void SetNotificationCategories(NSSet<UNNotificationCategory> categories)
  {
    lock (this.delivered)
    {
      this.categories = categories.ToArray();
    }
  }

  public void AddNotificationRequest(UNNotificationRequest request, Action<NSError> completionHandler)
  {
    lock (this.delivered)
    {
      // The trigger is ignored in this stub, so every request counts as delivered at once, while
      // the notification center waits for a time or calendar trigger to fire.
      this.delivered[request.Identifier] = request;
    }

    Host.Print($"notification added {request.Identifier} category {request.Content.CategoryIdentifier} \"{request.Content.Title}\" \"{request.Content.Body}\"");
    // In this stub the handler runs at once on the calling thread, while the real center calls it
    // later on a background queue.
    completionHandler?.Invoke(null);
  }

  /// <summary>
  /// The user chose an action of a delivered notification: the delegate gets the response, and the
  /// notification leaves the center.
  /// </summary>
  internal void Respond(string requestIdentifier, string actionIdentifier)
  {
    UNNotificationRequest request;
    lock (this.delivered)
    {
      request = this.delivered.GetValueOrDefault(requestIdentifier);
      UNNotificationCategory category = this.categories.FirstOrDefault(category => category.Identifier == request?.Content.CategoryIdentifier);
      if (request is null || category?.Actions.Any(action => action.Identifier == actionIdentifier) != true)
      {
        Host.Print($"no notification {requestIdentifier} with action {actionIdentifier}");
        return;
      }

      this.delivered.Remove(requestIdentifier);
    }

    this.Delegate?.DidReceiveNotificationResponse(this, new UNNotificationResponse(new UNNotification(request), actionIdentifier), () => Host.Print($"notification answered {requestIdentifier} {actionIdentifier}"));
  }
}
