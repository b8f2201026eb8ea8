// Stand-in for the macOS AppKit framework: the application and its run loop (driven by text
// commands on standard input), the storyboard, windows and their controllers, the status-bar menu,
// alerts and save panels. What the host shows is printed as lines starting "[mac] ".
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Foundation;
using ObjCRuntime;
using UserNotifications;
using WebKit;

namespace AppKit;

/// <summary>
/// Text commands read from standard input drive the run loop through Commands.Execute, which
/// reaches the app's menu items, storyboard button actions, window delegates, web-view script
/// handlers and notification responses. NSStoryboard builds each scene's view controller, window
/// and outlets by reflection and wires buttons to their [Action] methods. Shown windows join a
/// static open list that the windows, press, close and post commands search by identifier. Alerts
/// and save panels print a prompt and read their answer as the next input line.
/// </summary>
public enum NSApplicationTerminateReply
{
  Cancel = 0,
  Now = 1,
  Later = 2,
}

[Flags]
public enum NSApplicationActivationOptions
{
  ActivateAllWindows = 1,
  ActivateIgnoringOtherWindows = 2,
  ActivateIgnoringOtherApps = 2,
}

public class NSApplicationDelegate : NSObject
{
  public virtual void DidFinishLaunching(NSNotification notification)
  {
  }

  public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) => NSApplicationTerminateReply.Now;

  public virtual void WillTerminate(NSNotification notification)
  {
  }
}

public class NSApplication : NSObject
{
  public static NSApplication SharedApplication { get; } = new();

  public NSApplicationDelegate Delegate { get; set; }

  public static void Init()
  {
    // Nothing to load: the stand-in needs no native runtime.
  }

  /// <summary>
  /// Creates the entry assembly's [Register("AppDelegate")] delegate, calls DidFinishLaunching and
  /// runs the main loop on this thread until Terminate ends the process.
  /// </summary>
  public static void Main(string[] args)
  {
    Type delegateType = Assembly.GetEntryAssembly()!.GetTypes().Single(type =>
      typeof(NSApplicationDelegate).IsAssignableFrom(type) && type.GetCustomAttribute<RegisterAttribute>()?.Name == "AppDelegate");

    Host.Start();
    try
    {
      SharedApplication.Delegate = (NSApplicationDelegate)Activator.CreateInstance(delegateType);
    }
    catch (TargetInvocationException exception)
    {
      // As in AppKit, a delegate that cannot be created ends the process with its exception; no
      // run loop will run, so the caller's continuations must not wait for one.
      Host.Stop();
      ExceptionDispatchInfo.Throw(exception.InnerException);
    }

    SharedApplication.Delegate.DidFinishLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification", SharedApplication));
    Host.Run(Commands.Execute);
  }

  /// <summary>
  /// Asks the delegate; on Now calls WillTerminate and exits the process with 0 (as AppKit does,
  /// Main does not return).
  /// </summary>
  public void Terminate(NSObject sender)
  {
    if ((this.Delegate?.ApplicationShouldTerminate(this) ?? NSApplicationTerminateReply.Now) != NSApplicationTerminateReply.Now)
    {
      return;
    }

    Host.BeginTermination();
    this.Delegate?.WillTerminate(new NSNotification("NSApplicationWillTerminateNotification", this));
    Host.Print("terminated");
    Environment.Exit(0);
  }
}

public class NSRunningApplication : NSObject
{
  private readonly int processIdentifier;

  private NSRunningApplication(int processIdentifier)
  {
    this.processIdentifier = processIdentifier;
  }

  /// <summary>
  /// Any process id yields an object here, whereas AppKit returns null when no running application
  /// has that id.
  /// </summary>
  public static NSRunningApplication GetRunningApplication(int pid) => new(pid);

  /// <summary>
  /// Only prints and always reports success; nothing is brought to the front, unlike AppKit, whose
  /// activation can return false.
  /// </summary>
  public bool Activate(NSApplicationActivationOptions options)
  {
    Host.Print($"app {this.processIdentifier} activated ({options})");
    return true;
  }
}

public class NSWorkspace : NSObject
{
  public static NSWorkspace SharedWorkspace { get; } = new();

  /// <summary>
  /// Prints the URL and always returns true without opening anything, whereas AppKit opens it in
  /// the default application and returns false when that fails.
  /// </summary>
  public bool OpenUrl(NSUrl url)
  {
    Host.Print("open url " + url.AbsoluteString);
    return true;
  }

  public static class Notifications
  {
    /// <summary>The machine never powers off under the stand-in; the handler is kept only.</summary>
    public static NSObject ObserveWillPowerOff(EventHandler<NSNotificationEventArgs> handler) => new();
  }
}

public class NSImage : NSObject
{
  public string Name { get; private init; }

  /// <summary>A blank placeholder that only holds its name.</summary>
  public static NSImage ImageNamed(string name) => new() { Name = name };
}

public enum NSStatusItemLength
{
  Variable = -1,
}

public class NSStatusBar : NSObject
{
  internal readonly List<NSStatusItem> Items = [];

  public static NSStatusBar SystemStatusBar { get; } = new();

  /// <summary>
  /// The length argument is ignored and the item is only recorded for the menu and click commands,
  /// whereas AppKit sizes the status item by it.
  /// </summary>
  public NSStatusItem CreateStatusItem(NSStatusItemLength length)
  {
    var item = new NSStatusItem();
    this.Items.Add(item);
    return item;
  }
}

public class NSStatusItem : NSObject
{
  public NSMenu Menu { get; set; }

  public NSStatusBarButton Button { get; } = new();
}

public class NSMenu(string title) : NSObject
{
  internal readonly List<NSMenuItem> Items = [];

  public string Title { get; set; } = title;

  public void AddItem(NSMenuItem newItem) => this.Items.Add(newItem);
}

public class NSMenuItem(string title) : NSObject
{
  public event EventHandler Activated;

  public string Title { get; set; } = title;

  public bool Hidden { get; set; }

  public string KeyEquivalent { get; set; } = string.Empty;

  internal void Click() => this.Activated?.Invoke(this, EventArgs.Empty);
}

public class NSView : NSObject
{
  public NSWindow Window { get; internal set; }
}

public class NSTextField : NSView
{
  public string StringValue { get; set; } = string.Empty;

  public bool Editable { get; set; } = true;
}

public class NSButton : NSView
{
  /// <summary>The [Action] method the storyboard wires to this button.</summary>
  internal Action Pressed;

  public string Title { get; set; } = string.Empty;

  public bool Enabled { get; set; } = true;

  public bool Hidden { get; set; }
}

public class NSStatusBarButton : NSButton
{
  private NSImage image;

  public NSImage Image
  {
    get => this.image;
    set
    {
      this.image = value;
      Host.Print("status image " + value?.Name);
    }
  }
}

public class NSViewController : NSObject
{
  public NSViewController(NativeHandle handle)
    : base(handle)
  {
  }

  public NSView View { get; set; } = new();

  public virtual NSObject RepresentedObject { get; set; }

  public virtual void ViewDidLoad()
  {
  }

  public virtual void ViewDidAppear()
  {
  }

  public virtual void ViewDidDisappear()
  {
  }
}

public class NSWindowDelegate : NSObject
{
  public virtual bool WindowShouldClose(NSObject sender) => true;

  public virtual void WillClose(NSNotification notification)
  {
  }
}

public class NSWindow : NSObject
{
  internal static readonly List<NSWindow> OpenWindows = [];
  internal readonly Dictionary<string, NSView> Outlets = [];
  internal string Identifier;
  private bool isOpen;
  private bool isClosed;

  public string Title { get; set; } = string.Empty;

  public NSWindowDelegate Delegate { get; set; }

  public NSViewController ContentViewController { get; set; }

  /// <summary>Closes without asking (like -close): only WillClose is sent to the delegate.</summary>
  public void Close()
  {
    if (this.isClosed)
    {
      return;
    }

    this.isClosed = true;
    var notification = new NSNotification("NSWindowWillCloseNotification", this);
    this.Delegate?.WillClose(notification);
    Notifications.WillClose?.Invoke(this, new NSNotificationEventArgs(notification));
    if (this.isOpen)
    {
      this.isOpen = false;
      OpenWindows.Remove(this);
      Host.Print($"window closed {this.Identifier}");
      this.ContentViewController?.ViewDidDisappear();
    }
  }

  /// <summary>Observers of every window's notifications; disposing the returned object ends the observation.</summary>
  public static class Notifications
  {
    internal static EventHandler<NSNotificationEventArgs> WillClose;

    public static NSObject ObserveWillClose(EventHandler<NSNotificationEventArgs> handler)
    {
      WillClose += handler;
      return new NSObserver(() => WillClose -= handler);
    }
  }

  /// <summary>The title bar's close button (-performClose:): asks WindowShouldClose first.</summary>
  internal void PerformClose()
  {
    if (this.Delegate?.WindowShouldClose(this) ?? true)
    {
      this.Close();
    }
  }

  internal void Show()
  {
    if (this.isOpen || this.isClosed)
    {
      return;
    }

    this.isOpen = true;
    OpenWindows.Add(this);
    this.ContentViewController?.ViewDidAppear();
    Host.Print($"window opened {this.Identifier} \"{this.Title}\"");
  }
}

public class NSWindowController : NSObject
{
  public NSWindow Window { get; internal set; }

  public NSViewController ContentViewController
  {
    get => this.Window?.ContentViewController;
    set => this.Window.ContentViewController = value;
  }

  public void ShowWindow(NSObject sender) => this.Window?.Show();

  public void Close() => this.Window?.Close();
}

/// <summary>
/// Reads the app's storyboard: an XML file of scenes, each with an identifier, a window title, the
/// [Register] name of its view controller and the controller's outlets (name, kind, and for
/// buttons the action selector they send).
/// </summary>
public class NSStoryboard : NSObject
{
  private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
  private readonly XElement root;

  private NSStoryboard(XElement root)
  {
    this.root = root;
  }

  /// <summary>
  /// The bundle argument is ignored, and a plain XML file named name plus ".storyboard" is loaded
  /// from the main bundle's resource path. AppKit instead loads a compiled storyboard from the
  /// given bundle, or from the main bundle when null is passed.
  /// </summary>
  public static NSStoryboard FromName(string name, NSBundle storyboardBundleOrNil) =>
    new(XDocument.Load(Path.Combine(NSBundle.MainBundle.ResourcePath, name + ".storyboard")).Root);

  /// <summary>
  /// Every scene yields a new NSWindowController around a new window and its view controller,
  /// whereas AppKit returns whatever controller the scene itself defines.
  /// </summary>
  public NSObject InstantiateControllerWithIdentifier(string identifier)
  {
    XElement scene = this.root.Elements("scene").SingleOrDefault(element => (string)element.Attribute("identifier") == identifier)
      ?? throw new ArgumentException($"Storyboard has no scene '{identifier}'.");
    Type controllerType = FindRegisteredType((string)scene.Attribute("controller"));
    var controller = (NSViewController)Activator.CreateInstance(controllerType, Members & ~BindingFlags.DeclaredOnly, null, [new NativeHandle(1)], null);
    var window = new NSWindow { Identifier = identifier, Title = (string)scene.Attribute("title") ?? string.Empty, ContentViewController = controller };
    controller.View.Window = window;

    foreach (XElement outlet in scene.Elements("outlet"))
    {
      string name = (string)outlet.Attribute("name");
      NSView view = (string)outlet.Attribute("kind") switch
      {
        "NSTextField" => new NSTextField(),
        "NSButton" => new NSButton(),
        "WKWebView" => new WKWebView(),
        string kind => throw new InvalidOperationException($"Unknown outlet kind '{kind}' in scene '{identifier}'."),
      };
      view.Window = window;
      if ((string)outlet.Attribute("action") is string selector)
      {
        MethodInfo action = FindMember(controllerType, type => type.GetMethods(Members), method => method.GetCustomAttribute<ActionAttribute>()?.Selector == selector);
        ((NSButton)view).Pressed = () => action.Invoke(controller, [view]);
      }

      FindMember(controllerType, type => type.GetProperties(Members), property => property.Name == name).SetValue(controller, view);
      window.Outlets[name] = view;
    }

    controller.ViewDidLoad();
    return new NSWindowController { Window = window };
  }

  private static Type FindRegisteredType(string name) =>
    AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !assembly.IsDynamic).SelectMany(LoadableTypes)
      .FirstOrDefault(type => type.GetCustomAttribute<RegisterAttribute>(false)?.Name == name)
      ?? throw new InvalidOperationException($"No class is registered as '{name}'.");

  private static IEnumerable<Type> LoadableTypes(Assembly assembly)
  {
    try
    {
      return assembly.GetTypes();
    }
    catch (ReflectionTypeLoadException exception)
    {
      return exception.Types.Where(type => type is not null);
    }
  }

  private static T FindMember<T>(Type type, Func<Type, T[]> members, Func<T, bool> match)
    where T : MemberInfo
  {
    for (Type current = type; current is not null; current = current.BaseType)
    {
      T member = members(current).FirstOrDefault(match);
      if (member is not null)
      {
        return member;
      }
    }

    throw new InvalidOperationException($"{type.Name} has no matching outlet or action.");
  }
}

public enum NSAlertStyle
{
  Warning = 0,
  Informational = 1,
  Critical = 2,
}

public enum NSAlertButtonReturn
{
  First = 1000,
  Second = 1001,
  Third = 1002,
}

public enum NSModalResponse
{
  Cancel = 0,
  OK = 1,
}

public class NSAlert : NSObject
{
  private readonly List<NSButton> buttons = [];

  public NSAlertStyle AlertStyle { get; set; }

  public string MessageText { get; set; } = string.Empty;

  public string InformativeText { get; set; } = string.Empty;

  public NSButton AddButton(string title)
  {
    var button = new NSButton { Title = title };
    this.buttons.Add(button);
    return button;
  }

  /// <summary>
  /// Prints the alert and reads a button number (1..n) as the next input line; returns First + n - 1.
  /// When input has ended, the first button is taken.
  /// </summary>
  public nint RunModal()
  {
    if (this.buttons.Count == 0)
    {
      this.AddButton("OK");
    }

    int chosen = 1;
    Host.Invoke(() =>
    {
      string choices = string.Join(" ", this.buttons.Select((button, index) => $"{index + 1}=\"{button.Title}\""));
      Host.Print($"alert {this.AlertStyle} \"{this.MessageText}\" \"{this.InformativeText}\" buttons {choices} (answer with a button number)");
      string answer;
      while ((answer = Host.ReadAnswer()) is not null && !(int.TryParse(answer.Trim(), out chosen) && chosen >= 1 && chosen <= this.buttons.Count))
      {
        Host.Print($"answer with a button number 1..{this.buttons.Count}");
      }

      if (answer is null)
      {
        chosen = 1;
      }
    });
    return (nint)NSAlertButtonReturn.First + chosen - 1;
  }
}

public class NSSavePanel : NSObject
{
  public string[] AllowedFileTypes { get; set; } = [];

  public NSUrl DirectoryUrl { get; set; }

  public string Prompt { get; set; } = string.Empty;

  public string NameFieldStringValue { get; set; } = string.Empty;

  public NSUrl Url { get; private set; }

  /// <summary>
  /// Prints the panel and reads a path as the next input line (relative to the panel's folder);
  /// an empty line, or the end of input, cancels.
  /// </summary>
  public nint RunModal()
  {
    string answer = null;
    Host.Invoke(() =>
    {
      Host.Print($"save panel \"{this.Prompt}\" folder {this.DirectoryUrl?.Path} name \"{this.NameFieldStringValue}\" types {string.Join(",", this.AllowedFileTypes ?? [])} (answer with a path, empty line cancels)");
      answer = Host.ReadAnswer()?.Trim();
    });
    if (string.IsNullOrEmpty(answer))
    {
      this.Url = null;
      return (nint)NSModalResponse.Cancel;
    }

    this.Url = NSUrl.FromFilename(Path.Combine(this.DirectoryUrl?.Path ?? string.Empty, answer));
    return (nint)NSModalResponse.OK;
  }
}

/// <summary>The text protocol read from standard input, one command a line.</summary>
internal static class Commands
{
  private const string Usage = "commands: menu | click <item title> | windows | press <window> <outlet> | close <window> | post <window> <handler> <text> | notify <request id> <action id> | quit";

  public static void Execute(string line)
  {
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    string rest = words.Length > 1 ? words[1] : string.Empty;
    string[] arguments = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
      case null:
        break;
      case "menu":
        foreach (NSMenuItem item in NSStatusBar.SystemStatusBar.Items.Where(item => item.Menu is not null).SelectMany(item => item.Menu.Items))
        {
          Host.Print($"menu \"{item.Title}\"{(item.Hidden ? " hidden" : string.Empty)}");
        }

        break;
      case "click":
        NSMenuItem clicked = NSStatusBar.SystemStatusBar.Items.Where(item => item.Menu is not null).SelectMany(item => item.Menu.Items)
          .FirstOrDefault(item => item.Title == rest && !item.Hidden);
        if (clicked is null)
        {
          Host.Print($"no visible menu item \"{rest}\"");
        }
        else
        {
          clicked.Click();
        }

        break;
      case "windows":
        foreach (NSWindow window in NSWindow.OpenWindows)
        {
          WKWebView webView = window.Outlets.Values.OfType<WKWebView>().FirstOrDefault();
          Host.Print($"window {window.Identifier} \"{window.Title}\"{(webView is null ? string.Empty : " " + webView.Url?.AbsoluteString)}");
          foreach ((string name, NSView view) in window.Outlets)
          {
            if (view is NSTextField field)
            {
              Host.Print($"  {name} \"{field.StringValue}\"");
            }
            else if (view is NSButton button)
            {
              Host.Print($"  {name} button \"{button.Title}\"{(button.Enabled ? string.Empty : " disabled")}{(button.Hidden ? " hidden" : string.Empty)}");
            }
          }
        }

        break;
      case "press" when arguments.Length == 2:
        if (FindWindow(arguments[0])?.Outlets.GetValueOrDefault(arguments[1]) is not NSButton { Pressed: not null } pressed)
        {
          Host.Print($"no button {arguments[1]} in an open window {arguments[0]}");
        }
        else if (!pressed.Enabled || pressed.Hidden)
        {
          Host.Print($"button {arguments[1]} is disabled or hidden");
        }
        else
        {
          pressed.Pressed();
        }

        break;
      case "close" when arguments.Length == 1:
        FindWindow(arguments[0])?.PerformClose();
        break;
      case "post" when arguments.Length == 3:
        if (FindWindow(arguments[0])?.Outlets.Values.OfType<WKWebView>().FirstOrDefault() is WKWebView target)
        {
          target.PostScriptMessage(arguments[1], arguments[2]);
        }

        break;
      case "notify" when arguments.Length == 2:
        UNUserNotificationCenter.Current.Respond(arguments[0], arguments[1]);
        break;
      case "quit":
        NSApplication.SharedApplication.Terminate(null);
        break;
      default:
        Host.Print(Usage);
        break;
    }
  }

  private static NSWindow FindWindow(string identifier)
  {
    NSWindow window = NSWindow.OpenWindows.FirstOrDefault(open => open.Identifier == identifier);
    if (window is null)
    {
      Host.Print($"no open window {identifier}");
    }

    return window;
  }
}
