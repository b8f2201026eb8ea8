// Stand-in for the macOS ObjCRuntime namespace (native handles), and the host side of the
// stand-in: the main thread's run loop, the text protocol's input lines and its "[mac] " output.
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;

namespace ObjCRuntime;

public readonly struct NativeHandle(IntPtr handle)
{
  public static readonly NativeHandle Zero = default;

  public IntPtr Handle { get; } = handle;
}

/// <summary>
/// The main run loop: one queue holding work for the main thread (actions) and the lines read from
/// standard input. Before <see cref="Run"/> starts, work runs on the calling thread.
/// </summary>
internal static class Host
{
  private static readonly BlockingCollection<object> Queue = new();
  private static readonly object EndOfInput = new();
  private static readonly ManualResetEventSlim Terminating = new();
  private static readonly object PrintLock = new();
  private static Thread mainThread;
  private static bool inputClosed;

  private static bool IsLooping => mainThread is not null;

  public static bool IsMainThread => !IsLooping || Thread.CurrentThread == mainThread;

  /// <summary>Prints one line of what the host shows; line breaks are written as \n.</summary>
  public static void Print(string text)
  {
    lock (PrintLock)
    {
      Console.Out.WriteLine("[mac] " + text.Replace("\r", string.Empty).Replace("\n", "\\n"));
      Console.Out.Flush();
    }
  }

  /// <summary>
  /// Makes the calling thread the main thread, gives it a synchronization context that posts to
  /// the queue (as AppKit's does) and starts reading standard input.
  /// </summary>
  public static void Start()
  {
    mainThread = Thread.CurrentThread;
    SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
    new Thread(() =>
    {
      string line;
      while ((line = Console.In.ReadLine()) is not null)
      {
        Queue.Add(line);
      }

      Queue.Add(EndOfInput);
    }) { IsBackground = true, Name = "stdin" }.Start();
  }

  /// <summary>Gives up the main thread before the loop runs: work runs on the calling thread again.</summary>
  public static void Stop()
  {
    mainThread = null;
    SynchronizationContext.SetSynchronizationContext(null);
  }

  /// <summary>
  /// Runs queued work and input commands until the process exits. End of input does not quit: the
  /// loop keeps running queued work (so the app can run with standard input from /dev/null).
  /// </summary>
  public static void Run(Action<string> command)
  {
    while (true)
    {
      object item = Queue.Take();
      try
      {
        if (item == EndOfInput)
        {
          inputClosed = true;
        }
        else if (item is string line)
        {
          command(line);
        }
        else
        {
          ((Action)item)();
        }
      }
      catch (Exception exception)
      {
        Print("unhandled exception: " + exception);
      }
    }
  }

  /// <summary>
  /// Runs the action on the main thread and waits for it (inline when called there). Once
  /// termination has begun the main thread no longer takes work, so callers do not wait then.
  /// </summary>
  public static void Invoke(Action action)
  {
    if (IsMainThread)
    {
      action();
      return;
    }

    var done = new ManualResetEventSlim();
    ExceptionDispatchInfo failure = null;
    Queue.Add((Action)(() =>
    {
      try
      {
        action();
      }
      catch (Exception exception)
      {
        failure = ExceptionDispatchInfo.Capture(exception);
      }
      finally
      {
        done.Set();
      }
    }));
    WaitHandle.WaitAny([done.WaitHandle, Terminating.WaitHandle]);
    failure?.Throw();
  }

  /// <summary>Queues the action for the main thread without waiting.</summary>
  public static void Post(Action action)
  {
    if (IsLooping)
    {
      Queue.Add(action);
    }
    else
    {
      action();
    }
  }

  /// <summary>
  /// Reads the next input line for a modal panel, running queued work meanwhile (as a modal run
  /// loop does). Returns null once input has ended.
  /// </summary>
  public static string ReadAnswer()
  {
    while (!inputClosed)
    {
      object item = IsLooping ? Queue.Take() : Console.In.ReadLine() ?? EndOfInput;
      if (item == EndOfInput)
      {
        inputClosed = true;
      }
      else if (item is string line)
      {
        return line;
      }
      else
      {
        ((Action)item)();
      }
    }

    return null;
  }

  public static void BeginTermination() => Terminating.Set();

  private sealed class MainThreadContext : SynchronizationContext
  {
    public override void Post(SendOrPostCallback callback, object state) => Host.Post(() => callback(state));

    public override void Send(SendOrPostCallback callback, object state) => Invoke(() => callback(state));

    public override SynchronizationContext CreateCopy() => this;
  }
}
