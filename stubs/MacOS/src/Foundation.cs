// Stand-in for the macOS Foundation framework: the members the app and the updater daemon call,
// doing the real work where it is small (files, POSIX modes, paths, locale from LANG).
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using ObjCRuntime;

namespace Foundation;

public class NSObject : IDisposable
{
  public NSObject()
  {
  }

  public NSObject(NativeHandle handle)
  {
    this.Handle = handle;
  }

  public NativeHandle Handle { get; }

  /// <summary>
  /// In this stub the description is only the type name, while a native NSObject gives the class
  /// name and the object's address in angle brackets.
  /// </summary>
  public virtual string Description => this.GetType().Name;

  public virtual string DebugDescription => this.Description;

  /// <summary>Runs the action on the main thread and waits for it; inline on the main thread.</summary>
  public void InvokeOnMainThread(Action action) => Host.Invoke(action);

  public override string ToString() => this.Description;

  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing)
  {
  }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class RegisterAttribute(string name) : Attribute
{
  public string Name { get; } = name;
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class OutletAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class ActionAttribute(string selector) : Attribute
{
  public string Selector { get; } = selector;
}

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
public sealed class ExportAttribute(string selector) : Attribute
{
  public string Selector { get; } = selector;
}

public class NSString(string value) : NSObject
{
  public override string Description => value;
}

public class NSNumber(int value) : NSObject
{
  public override string Description => value.ToString();
}

public class NSUrl(string urlString) : NSObject
{
  public string AbsoluteString => urlString;

  public bool IsFileUrl => urlString.StartsWith("file:", StringComparison.OrdinalIgnoreCase);

  /// <summary>The URL's path; a string without a scheme is taken as a path as it is.</summary>
  public string Path => urlString.Contains("://") ? (this.IsFileUrl ? new Uri(urlString).LocalPath : new Uri(urlString).AbsolutePath) : urlString;

  public override string Description => urlString;

  internal static NSUrl FromFilename(string path) => new(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri);
}

public class NSUrlRequest(NSUrl url) : NSObject
{
  public NSUrl Url { get; } = url;
}

public class NSNotification(string name, NSObject obj) : NSObject
{
  public string Name { get; } = name;

  public NSObject Object { get; } = obj;
}

public class NSNotificationEventArgs(NSNotification notification) : EventArgs
{
  public NSNotification Notification { get; } = notification;
}

/// <summary>An observation of notifications; disposing it removes the observer.</summary>
public class NSObserver(Action remove) : NSObject
{
  protected override void Dispose(bool disposing) => remove();
}

public class NSDate(DateTime value) : NSObject
{
  public static NSDate DistantPast { get; } = new(DateTime.MinValue);

  internal DateTime Value { get; } = value;
}

public class NSError(string domain, nint code, string description) : NSObject
{
  public string Domain { get; } = domain;

  public nint Code { get; } = code;

  public string LocalizedDescription { get; } = description;

  public override string Description => $"Error Domain={this.Domain} Code={this.Code} \"{this.LocalizedDescription}\"";
}

public class NSErrorException(NSError error) : Exception(error.Description)
{
  public NSError Error { get; } = error;
}

/// <summary>Bytes kept in pinned memory, so <see cref="Bytes"/> can be copied from.</summary>
public class NSData : NSObject
{
  private readonly byte[] bytes;

  private NSData(byte[] bytes)
  {
    this.bytes = GC.AllocateArray<byte>(bytes.Length, pinned: true);
    bytes.CopyTo(this.bytes, 0);
  }

  public IntPtr Bytes => Marshal.UnsafeAddrOfPinnedArrayElement(this.bytes, 0);

  public nuint Length => (nuint)this.bytes.Length;

  public static NSData FromString(string s) => new(Encoding.UTF8.GetBytes(s));

  public static NSData FromArray(byte[] buffer) => new(buffer);

  internal byte[] ToArray() => (byte[])this.bytes.Clone();

  public override string Description => Encoding.UTF8.GetString(this.bytes);
}

public class NSFileAttributes
{
  public short? PosixPermissions { get; set; }
}

public class NSFileManager : NSObject
{
  public bool CreateFile(string path, NSData data, NSFileAttributes attributes)
  {
    try
    {
      File.WriteAllBytes(path, data.ToArray());
      return this.SetAttributes(attributes, path, out _);
    }
    catch (Exception)
    {
      return false;
    }
  }

  public bool SetAttributes(NSFileAttributes attributes, string path, out NSError error)
  {
    error = null;
    try
    {
      if (attributes?.PosixPermissions is short mode)
      {
        File.SetUnixFileMode(path, (UnixFileMode)mode);
      }

      return true;
    }
    catch (Exception exception)
    {
      // Every failure gets code 513 in this stub, whatever its cause, while NSFileManager reports
      // a code that matches the failure, such as a missing file.
      error = new NSError("NSCocoaErrorDomain", 513, exception.Message);
      return false;
    }
  }
}

public class NSBundle : NSObject
{
  public static NSBundle MainBundle { get; } = new();

  /// <summary>
  /// In this stub this is a Resources folder beside the running assembly, not the
  /// Contents/Resources folder of an app bundle.
  /// </summary>
  public string ResourcePath => Path.Combine(AppContext.BaseDirectory, "Resources");
}

public class NSLocale : NSObject
{
  /// <summary>From LANG: "de_DE.UTF-8" gives "de-DE"; unset, C or POSIX gives "en".</summary>
  public static string[] PreferredLanguages
  {
    get
    {
      // This always yields exactly one language, while NSLocale lists all of the user's preferred
      // languages in order.
      string lang = Environment.GetEnvironmentVariable("LANG")?.Split('.', '@')[0];
      return string.IsNullOrEmpty(lang) || lang is "C" or "POSIX" ? ["en"] : [lang.Replace('_', '-')];
    }
  }
}

public class NSProcessInfo : NSObject
{
  public static NSProcessInfo ProcessInfo { get; } = new();

  public string[] Arguments => Environment.GetCommandLineArgs();
}

public enum NSSearchPathDirectory
{
  DesktopDirectory = 12,
}

[Flags]
public enum NSSearchPathDomain
{
  All = 0x0ffff,
}

public static class NSSearchPath
{
  /// <summary>
  /// Only the desktop directory is answered in this stub, and the domain mask is ignored; every
  /// other directory gives an empty array, while Foundation returns the standard path for each one.
  /// </summary>
  public static string[] GetDirectories(NSSearchPathDirectory directory, NSSearchPathDomain domainMask, bool expandTilde = true)
  {
    string home = expandTilde ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) : "~";
    return directory == NSSearchPathDirectory.DesktopDirectory ? [Path.Combine(home, "Desktop")] : [];
  }
}

public class NSSet<T>(params T[] objects) : NSObject, IEnumerable<T>
  where T : class
{
  public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)objects).GetEnumerator();

  IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
}

public class NSArray : NSObject
{
  private readonly object[] items;

  internal NSArray(IEnumerable<object> items)
  {
    this.items = items.ToArray();
  }

  public nuint Count => (nuint)this.items.Length;

  public T GetItem<T>(nuint index)
    where T : class => (T)this.items[(int)index];
}
