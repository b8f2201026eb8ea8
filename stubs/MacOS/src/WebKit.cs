// Stand-in for the macOS WebKit framework: a web view that fetches the page it is asked to load
// (HTTP through HttpClient, file:// from disk) and reports the outcome to its navigation delegate.
// Nothing is rendered and no script runs; script messages come from the "post" command.
using System.Net;
using System.Text.RegularExpressions;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace WebKit;

public delegate void WKJavascriptEvaluationResult(NSObject result, NSError error);

public class WKNavigation : NSObject
{
}

public interface IWKNavigationDelegate
{
  void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
  {
  }

  void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
  {
  }

  void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
  {
  }
}

public class WKNavigationDelegate : NSObject, IWKNavigationDelegate
{
  public virtual void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
  {
  }

  public virtual void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
  {
  }

  public virtual void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
  {
  }
}

public class WKUIDelegate : NSObject
{
  public virtual void DidClose(WKWebView webView)
  {
  }
}

public interface IWKScriptMessageHandler
{
  void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message);
}

public abstract class WKScriptMessageHandler : NSObject, IWKScriptMessageHandler
{
  public abstract void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message);
}

public class WKScriptMessage(NSObject body, string name, WKWebView webView) : NSObject
{
  public NSObject Body { get; } = body;

  public string Name { get; } = name;

  public WKWebView WebView { get; } = webView;
}

public enum WKUserScriptInjectionTime
{
  AtDocumentStart = 0,
}

public class WKUserScript(NSString source, WKUserScriptInjectionTime injectionTime, bool isForMainFrameOnly) : NSObject
{
  public NSString Source { get; } = source;
}

public class WKUserContentController : NSObject
{
  private readonly Dictionary<string, IWKScriptMessageHandler> handlers = [];
  private readonly List<WKUserScript> userScripts = [];

  /// <summary>Like WebKit, a name that already has a handler is refused.</summary>
  public void AddScriptMessageHandler(IWKScriptMessageHandler scriptMessageHandler, string name)
  {
    if (!this.handlers.TryAdd(name, scriptMessageHandler))
    {
      throw new InvalidOperationException($"A script message handler named '{name}' already exists.");
    }
  }

  public void RemoveScriptMessageHandler(string name) => this.handlers.Remove(name);

  /// <summary>
  /// Scripts are only collected here and never run, while WebKit injects them into each page it
  /// loads.
  /// </summary>
  public void AddUserScript(WKUserScript userScript) => this.userScripts.Add(userScript);

  internal IWKScriptMessageHandler FindHandler(string name) => this.handlers.GetValueOrDefault(name);
}

public class WKPreferences : NSObject
{
  private readonly Dictionary<string, NSObject> values = [];

  /// <summary>
  /// The value is only kept in this stub and nothing reads it, while WebKit applies the preference
  /// to the web view.
  /// </summary>
  public void SetValueForKey(NSObject value, NSString key) => this.values[key.ToString()] = value;
}

public class WKWebViewConfiguration : NSObject
{
  public WKUserContentController UserContentController { get; } = new();

  public WKPreferences Preferences { get; } = new();
}

public class WKWebView : NSView
{
  private static readonly HttpClient Http = new(new HttpClientHandler
  {
    // A localhost stand-in: any server certificate is accepted.
    ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator,
    CookieContainer = WKWebsiteDataStore.Cookies,
  }) { Timeout = TimeSpan.FromSeconds(60) };

  private int loads;

  internal WKWebView()
  {
  }

  public WKWebViewConfiguration Configuration { get; } = new();

  public IWKNavigationDelegate NavigationDelegate { get; set; }

  public WKUIDelegate UIDelegate { get; set; }

  public NSUrl Url { get; private set; }

  private string WindowName => this.Window?.Identifier ?? "-";

  /// <summary>
  /// Fetches the URL in the background; on the main thread then raises DidFinishNavigation, or
  /// DidFailProvisionalNavigation when nothing could be fetched. A newer load supersedes it.
  /// </summary>
  public WKNavigation LoadRequest(NSUrlRequest request)
  {
    var navigation = new WKNavigation();
    int load = ++this.loads;
    this.Url = request.Url;
    _ = Task.Run(async () =>
    {
      string page = null;
      NSUrl finalUrl = request.Url;
      Exception failure = null;
      try
      {
        if (request.Url.IsFileUrl)
        {
          page = await File.ReadAllTextAsync(request.Url.Path);
        }
        else
        {
          using HttpResponseMessage response = await Http.GetAsync(request.Url.AbsoluteString);
          page = await response.Content.ReadAsStringAsync();
          finalUrl = new NSUrl(response.RequestMessage!.RequestUri!.AbsoluteUri);
        }
      }
      catch (Exception exception)
      {
        failure = exception;
      }

      Host.Post(() =>
      {
        // A load that a newer one has replaced ends silently in this stub, while WebKit reports
        // the cancelled navigation to the delegate as a failure with code -999.
        if (load != this.loads)
        {
          return;
        }

        if (failure is null)
        {
          this.Url = finalUrl;
          Host.Print($"page loaded {this.WindowName} {this.Url.AbsoluteString} \"{TitleOf(page)}\"");
          this.NavigationDelegate?.DidFinishNavigation(this, navigation);
        }
        else
        {
          Host.Print($"page load failed {this.WindowName} {request.Url.AbsoluteString}: {failure.Message}");
          // Every fetch failure is reported with code -1004 in this stub, while WebKit gives a
          // code that matches the cause, such as -1001 for a timeout. The delegate never hears of
          // a start or a commit here, only of a finish or a failure.
          this.NavigationDelegate?.DidFailProvisionalNavigation(this, navigation, new NSError("NSURLErrorDomain", -1004, failure.Message));
        }
      });
    });
    return navigation;
  }

  public WKNavigation LoadHtmlString(string htmlString, NSUrl baseUrl)
  {
    var navigation = new WKNavigation();
    int load = ++this.loads;
    this.Url = baseUrl;
    Host.Post(() =>
    {
      if (load == this.loads)
      {
        Host.Print($"page html {this.WindowName} \"{TitleOf(htmlString)}\" ({htmlString.Length} characters)");
        this.NavigationDelegate?.DidFinishNavigation(this, navigation);
      }
    });
    return navigation;
  }

  /// <summary>Prints the script; no script engine runs it, so the result is null.</summary>
  public void EvaluateJavaScript(NSString javascript, WKJavascriptEvaluationResult completionHandler)
  {
    Host.Print($"script {this.WindowName} {javascript}");
    Host.Post(() => completionHandler?.Invoke(null, null));
  }

  /// <summary>Delivers what the page would post to window.webkit.messageHandlers[name].</summary>
  internal void PostScriptMessage(string name, string text)
  {
    IWKScriptMessageHandler handler = this.Configuration.UserContentController.FindHandler(name);
    if (handler is null)
    {
      Host.Print($"no script message handler {name} in window {this.WindowName}");
      return;
    }

    handler.DidReceiveScriptMessage(this.Configuration.UserContentController, new WKScriptMessage(new NSString(text), name, this));
  }

  private static string TitleOf(string html) =>
    WebUtility.HtmlDecode(Regex.Match(html ?? string.Empty, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value.Trim());
}

public class WKWebsiteDataRecord(string displayName) : NSObject
{
  public string DisplayName { get; } = displayName;

  public NSSet<NSString> DataTypes { get; } = WKWebsiteDataStore.AllWebsiteDataTypes;
}

/// <summary>The web views' website data: the cookies their fetches received, one record a domain.</summary>
public class WKWebsiteDataStore : NSObject
{
  internal static readonly CookieContainer Cookies = new();

  public static WKWebsiteDataStore DefaultDataStore { get; } = new();

  public static NSSet<NSString> AllWebsiteDataTypes { get; } = new(new NSString("WKWebsiteDataTypeCookies"));

  public void FetchDataRecordsOfTypes(NSSet<NSString> dataTypes, Action<NSArray> completionHandler)
  {
    // The requested data types are ignored, and only cookies are seen. Each cookie domain becomes
    // one record, while WebKit also reports caches, storage and other kinds of website data.
    var records = Cookies.GetAllCookies().Select(cookie => cookie.Domain).Distinct().Select(domain => new WKWebsiteDataRecord(domain)).ToList();
    Host.Post(() => completionHandler(new NSArray(records)));
  }

  public void RemoveDataOfTypes(NSSet<NSString> dataTypes, WKWebsiteDataRecord[] dataRecords, Action completionHandler)
  {
    foreach (Cookie cookie in Cookies.GetAllCookies().Where(cookie => dataRecords.Any(record => record.DisplayName == cookie.Domain)))
    {
      cookie.Expired = true;
    }

    Host.Post(completionHandler);
  }

  public void RemoveDataOfTypes(NSSet<NSString> dataTypes, NSDate modifiedSince, Action completionHandler)
  {
    foreach (Cookie cookie in Cookies.GetAllCookies().Where(cookie => cookie.TimeStamp >= modifiedSince.Value))
    {
      cookie.Expired = true;
    }

    Host.Post(completionHandler);
  }
}
