/*
 * Saves the in-memory diagnostic log lines to a file the user picks, with subclasses supplying the
 * logging source and the suggested file name. SaveDiagnostic shows a modal save panel, then writes
 * on a background task, so the UI does not wait for the write and failures are only logged.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using static FenriVo.SmartClient.Shared.Resources;

namespace FenriVo.SmartClientMac;

public abstract class DiagnosticControllerBase : NSViewController
{  
  private static readonly string[] DiagnosticFileExtensions = ["log"];

  protected abstract ILogging Logging { get; }
  protected abstract string DiagnosticFilename { get; }

  protected DiagnosticControllerBase(ObjCRuntime.NativeHandle handle) : base(handle)
  {
  }

  protected void SaveDiagnostic(NSObject sender)
  {
    string filePath;
    string[] directories = NSSearchPath.GetDirectories(NSSearchPathDirectory.DesktopDirectory, NSSearchPathDomain.All, true);
    // Falls back to the root folder when no desktop directory is found or the first entry is
    // empty.
    var desktopDir = directories.Length > 0 && !string.IsNullOrEmpty(directories[0]) ? directories[0] : "/";

    var panel = new NSSavePanel
    {
      AllowedFileTypes = DiagnosticFileExtensions,
      DirectoryUrl = new NSUrl(desktopDir),
      Prompt = StatusView.Diagnostic.SavePanelSaveButton,
      NameFieldStringValue = DiagnosticFilename
    };

    // Only an OK response with a local file URL triggers writing; a cancel does nothing.
    if (panel.RunModal() == (int)NSModalResponse.OK && panel.Url.IsFileUrl)
    {
      filePath = panel.Url.Path;
      Task.Run(() =>
      {
        try
        {
          using (var writer = new System.IO.StreamWriter(filePath))
          {
            foreach (var logLine in Logging.DiagnosticLogMessages)
              writer.WriteLine(logLine);
            writer.Close();
          }
        }
        catch (Exception exception)
        {
          Logging.Logger?.Error($"Exception when trying to write log to {filePath}: {exception.Message} {exception.InnerException?.Message}");
        }
      });
    }
  }
}
