/*
 * Hosts a web-based dialog in a WKWebView and turns the page's replies into results on the device
 * selection view model. Accept resolves its dependencies from the container and wires the web
 * view's handlers. It then builds HTML from one of three template kinds, chosen by the type of the
 * view model's parameters, and loads it. The page calls back through HandleDeviceSelection with a
 * JSON message whose action picks direct print, secure print, continue or cancel; each sets
 * viewModel.Result and executes SelectCommand before the window closes. The hasCalledCallback flag
 * links the two close paths, so a window closed from outside still reports a cancel, and one
 * closed after a page reply does not report again.
 */
using AppKit;
using Foundation;
using Newtonsoft.Json;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClientMac.DeviceSelectionDialogTemplates;
using FenriVo.SmartClientMac.View;
using FenriVo.SmartClientMac.WebView;
using FenriVo.SmartClientMac.WebView.Serialization;
using FenriVo.SmartClient.Shared.Logic.IdentityProviders;
using FenriVo.Utility.System;
using ObjCRuntime;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using WebKit;
using Newtonsoft.Json.Converters;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

namespace FenriVo.SmartClientMac
{
	/// <summary>
	/// Implements the view (calling the device selection dialog) using the MVVM framework.
	/// </summary>
    [Register("DeviceSelectionController")]
	public class DeviceSelectionController : NSViewController, IUnityContainerAcceptor
	{
		/// <summary>
		/// Shared by every deserialization in HandleDeviceSelection, so strongly typed ids and
		/// enums in the page's JSON are read with the same converters; StringEnumConverter lets
		/// actions arrive as enum names.
		/// </summary>
		readonly JsonSerializerSettings jsonSerializerSettings;

		private ILogger logger;
		private IDeviceSelectionViewModel viewModel;
		private LazyAsync<IResourceCatalog> resourceCatalog;
		private LazyAsync<Uri> publicSignUpUri;

		/// <summary>
		/// Set once a result has been handed to the view model; HandleWillClose reads it to decide
		/// whether a close without a page reply must still cancel.
		/// </summary>
		private bool hasCalledCallback;

		public DeviceSelectionController(NativeHandle handle) : base(handle) =>
			jsonSerializerSettings = new JsonSerializerSettings
			{
				Converters = { new StrongTypeJsonConverter(), new StringEnumConverter() }
			};

		[Outlet]
		private WKWebView webKitWebView { get; set; }

        /// <summary>
        /// Accept the Unity container and resolve its own dependencies.
        /// </summary>
		public async void Accept(IUnityContainer container)
		{
			logger = container.Resolve<ILogger>();
			viewModel = container.Resolve<IDeviceSelectionViewModel>();
			// The catalog and sign-up URI lookups are wrapped in LazyAsync instead of being run
			// here; only the message and input templates in GetHtmlStringAsync receive them.
			resourceCatalog = LazyAsync.Create(() => container.Resolve<IResourceCatalogService>().FindResourceCatalogAsync(CancellationToken.None));
			publicSignUpUri = LazyAsync.Create(() => container.Resolve<IIdentityProviderService>().FindPublicSignUpUriAsync(CancellationToken.None));

			// Reset on each Accept, so the controller starts with no result sent.
			hasCalledCallback = false;

			// Handlers are attached before any HTML loads, so the page's first messages and close
			// requests are already routed to this controller.
			webKitWebView
                .AddDebugger(logger)
                .AddConsoleLog(logger)
                .AddOpenLinkInExternalBrowser(logger)
                .HandleDeviceSelection(HandleDeviceSelection, logger)
				.HandleClose(View, HandleShouldClose, HandleWillClose, logger)
				.HandleNavigation(this, h => { }, logger);

			// Accept is async void: the page loads only after the template is built, and an
			// exception here cannot be awaited by the caller.
			var htmlContent = await GetHtmlStringAsync(viewModel.Information.Value);

			webKitWebView.LoadHtmlString(htmlContent, new NSUrl("file:///"));
		}

		public override void ViewDidAppear()
		{
			base.ViewDidAppear();

			// View.Window is available once the view sits in a window, which holds by
			// ViewDidAppear, so the title is set here.
			Localize();
		}

		/// <summary>
		/// Called from javascript (invoking the handshake protocol) to send a message back to the native client.
		/// </summary>
		public void HandleDeviceSelection(string message)
		{
			// The message is read twice: first as MessageBase to learn the action, then, for print
			// actions, again as DeviceSelectionMessage for its parameters.
			var baseMessage = JsonConvert.DeserializeObject<MessageBase>(message, jsonSerializerSettings);

			switch (baseMessage.Action)
			{
				case DeviceSelectionWindowAction.DirectPrint:
				{
					var deviceSelection = JsonConvert.DeserializeObject<DeviceSelectionMessage>(message, jsonSerializerSettings);

					// Example: TimeToRememberMinutes 30 gives a 30-minute TimeSpan; a missing
					// value stays null rather than becoming zero.
					var timeToRememberChoice = deviceSelection.Parameters.TimeToRememberMinutes.HasValue ? TimeSpan.FromMinutes(deviceSelection.Parameters.TimeToRememberMinutes.Value) : (TimeSpan?)null;
					
					TriggerOutputJobToDirectPrint(deviceSelection.Parameters.PrinterId, timeToRememberChoice);
						
					break;
				}
				
				case DeviceSelectionWindowAction.SecurePrint:
				{
					var deviceSelection = JsonConvert.DeserializeObject<DeviceSelectionMessage>(message, jsonSerializerSettings);

					var timeToRememberChoice = deviceSelection.Parameters.TimeToRememberMinutes.HasValue ? TimeSpan.FromMinutes(deviceSelection.Parameters.TimeToRememberMinutes.Value) : (TimeSpan?)null;
					
					TriggerOutputJobToSecurePrint(timeToRememberChoice);
						
					break;
				}

				case DeviceSelectionWindowAction.Continue:
				{
					// InputValue comes from the base message and is only kept when the dialog is
					// an input window.
					ContinueJob(baseMessage.InputValue);

					break;
				}
	
				case DeviceSelectionWindowAction.Cancel:
				{
					CancelJob();
						
					break;
				}

				default:
				{
					// An unrecognised action throws before hasCalledCallback is set and before the
					// window closes, so a later external close still cancels.
					throw new InvalidEnumArgumentException(nameof(baseMessage.Action), (int)baseMessage.Action, typeof(DeviceSelectionAction));
				}
			}

			// Set before Close so that HandleWillClose, if it runs during Close, does not add a
			// cancel after the real result.
			hasCalledCallback = true;

			View.Window.Close();
		}

		private void Localize()
		{
			View.Window.Title = SmartClient.Shared.Resources.DeviceSelectionDialog.Title;
		}

        private async Task<string> GetHtmlStringAsync(IDeviceSelectionInformation deviceSelectionInformation)
        {
			DeviceSelectionDialogTemplateBase template;
			
			// The first matching interface wins, so a parameters object implementing more than one
			// is treated as a device selection.
			switch (deviceSelectionInformation.Parameters)
			{
				case IDeviceSelectionParameters deviceSelectionParameters:
				{
					template = DeviceSelectionDialogTemplateFactory.GetDeviceSelectionTemplate(deviceSelectionParameters);
					
					break;
				}
				
					
				case IMessageWindowParameters messageWindowParameters:
				{
					template = await DeviceSelectionDialogTemplateFactory.GetMessageWindowTemplateAsync(messageWindowParameters, resourceCatalog);
					
					break;
				}
						
				case IInputWindowParameters inputWindowParameters:
				{
					template = await DeviceSelectionDialogTemplateFactory.GetInputWindowTemplateAsync(inputWindowParameters, publicSignUpUri);
					
					break;
				}
						
				default:
					// Any other parameters type stops Accept before the page loads.
					throw new InvalidOperationException("Unexpected parameters type.");
			}
			
			return template.GetHtmlContent(deviceSelectionInformation);
        }

		/// <summary>
		/// Trigger the ViewModel to continue with a result to print using the IPP device being selected.
		/// </summary>
		/// <param name="printerId"> <see cref="DeviceId"/> that was chosen. </param>
		private void TriggerOutputJobToDirectPrint(DeviceId printerId, TimeSpan? timeToRememberChoice) 
		{
			// Result is assigned before SelectCommand executes; every result path in this
			// controller keeps that order.
			viewModel.Result = new DeviceSelectionResult
			{
				Action = DeviceSelectionAction.DirectPrint,
				SelectedDeviceId = printerId,
				TimeToRememberChoice = timeToRememberChoice
			};
			
			viewModel.SelectCommand.Execute();
		}
		
		private void TriggerOutputJobToSecurePrint(TimeSpan? timeToRememberChoice)
		{
			// Secure print carries no device, so SelectedDeviceId is null and only the remember
			// time is passed.
			viewModel.Result = new DeviceSelectionResult
			{
				Action = DeviceSelectionAction.SecurePrint,
				SelectedDeviceId = null,
				TimeToRememberChoice = timeToRememberChoice
			};
			
			viewModel.SelectCommand.Execute();
		}

		private void ContinueJob(string inputValue)
		{
			// Continue is mapped per window type: message windows get a bare continue, and input
			// windows also carry the typed value.
			switch (viewModel.Information.Value.Parameters)
			{
				case IMessageWindowParameters:
				{
					viewModel.Result = new MessageWindowResult
					{
						Action = MessageWindowAction.Continue
					};
					break;
				}
				case IInputWindowParameters:
				{
					viewModel.Result = new InputWindowResult
					{
						Action = MessageWindowAction.Continue,
						InputValue = inputValue
					};
					break;
				}
			}
			
			viewModel.SelectCommand.Execute();
		}
		
		private void CancelJob()
		{
			// Cancel builds the result class that matches the dialog's parameters type; for an
			// input window the value is cleared to null.
			switch (viewModel.Information.Value.Parameters)
			{
				case IDeviceSelectionParameters:
				{
					viewModel.Result = new DeviceSelectionResult
					{
						Action = DeviceSelectionAction.Cancel
					};
					break;
				}
				case IMessageWindowParameters:
				{
					viewModel.Result = new MessageWindowResult
					{
						Action = MessageWindowAction.Cancel
					};
					break;
				}
				case IInputWindowParameters:
				{
					viewModel.Result = new InputWindowResult
					{
						Action = MessageWindowAction.Cancel,
						InputValue = null
					};
					break;
				}
			}
			
			viewModel.SelectCommand.Execute();
		}
		
		/// <summary>
		/// Closes the window and reports that closing may go ahead; any needed cancellation is left
		/// to HandleWillClose.
		/// </summary>
		private bool HandleShouldClose()
		{
			View.Window.Close();
			
			return true;
		}
		
		private void HandleWillClose()
		{
			// This case only happens when the window is closed externally, not from javascript.
			if (!hasCalledCallback)
			{
				logger.Info("Calling callback for `" + GetWindowTypeString() + "` window due to external window close in DeviceSelectionController");
				
				// The flag is set before CancelJob so a second will-close notice cannot cancel
				// twice.
				hasCalledCallback = true;
				CancelJob();
			}
		}
		
		private string GetWindowTypeString()
		{
			// Used only for the log line; it reports the State of whichever parameters type
			// matches, or a fallback text.
			switch (viewModel.Information.Value.Parameters)
			{
				case IMessageWindowParameters messageParameters:
				{
					return messageParameters.State.ToString();
				}				
				case IDeviceSelectionParameters deviceSelectionParameters:
				{
					return deviceSelectionParameters.State.ToString();
				}
				case IInputWindowParameters inputWindowParameters:
				{
					return inputWindowParameters.State.ToString();
				}
				default:
				{
					return "(unknown window type)";
				}
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (webKitWebView != null)
			{
				webKitWebView.Dispose();
				webKitWebView = null;
			}
		}
	}
}
