/*
 * Base for view controllers that let the user save the in-memory diagnostic log to a file;
 * subclasses supply the logger and the suggested file name.
 */
using System;
using AppKit;
using System.Threading.Tasks;
using System.IO;
using Foundation;
using NLog;
using ObjCRuntime;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using static FenriVo.SmartClient.Shared.Resources.StatusView;

namespace FenriVo.SmartClientMac
{
	public abstract class DiagnosticControllerBase : NSViewController
	{
		private static readonly string[] DiagnosticFileExtensions = { "log" };

		protected DiagnosticControllerBase(NativeHandle handle) : base(handle) {}

		protected abstract ILogger Logger { get; }
		protected abstract string DiagnosticFilename { get; }

		protected void SaveDiagnostic(NSObject sender)
		{
			// A target of another type makes this cast throw; a missing target yields null, which
			// shows a warning alert instead of a save panel.
			var memoryTarget = (LimitedMemoryTarget)NLog.LogManager.Configuration.FindTargetByName("diagnostic");
			if (memoryTarget == null)
			{
				Logger?.Warn("Unable to find 'diagnostic' logging target");
				
				var alert = new NSAlert
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = Diagnostic.AlertMessageText,
					InformativeText = string.Format(Diagnostic.AlertInformativeText, "NLog")
				};

				alert.AddButton(SmartClient.Shared.Resources.OKButton);
				alert.RunModal();
				
				return;
			}
			
			var desktopDirectories = NSSearchPath.GetDirectories(NSSearchPathDirectory.DesktopDirectory, NSSearchPathDomain.All, true);
			// Falls back to the root directory when no desktop path is found.
			var desktopDirectory = desktopDirectories.Length > 0 && !string.IsNullOrEmpty(desktopDirectories[0]) ? desktopDirectories[0] : "/";

			var saveFileDialog = new NSSavePanel
			{
				AllowedFileTypes = DiagnosticFileExtensions,
				DirectoryUrl = new NSUrl(desktopDirectory),
				Prompt = Diagnostic.SavePanelSaveButton,
                NameFieldStringValue = DiagnosticFilename
            };

			// 1 is the OK response; a cancelled panel or a non-file URL ends the save silently.
			if (saveFileDialog.RunModal() != 1 || !saveFileDialog.Url.IsFileUrl) return;

			var filePath = saveFileDialog.Url.Path;

			// The file is written on a background task so the UI is not blocked; failures are only
			// logged, never shown to the user.
			Task.Run(() =>
			{
				try
				{
					using (TextWriter writer = new StreamWriter(filePath))
					{
						foreach (var result in memoryTarget.Logs)
						{
							writer.WriteLine(result);
						}

						writer.Close();
					}
				}
				catch (Exception ex)
				{
					Logger?.Error($"Exception when trying to write log to {filePath}: {ex.Message} {ex.InnerException?.Message}");
				}
			});
			
		}
	}
}
