/*
 * Shows a print-related dialog as an HTML page in a WebKit view and turns the page's choice into a
 * result on the device selection view model. Accept resolves the logger and view model, prepares
 * lazily resolved helpers, wires the web view's message and close handlers, then renders the page
 * from a template picked by the runtime type of the view model's window parameters. Each JSON
 * message from the page becomes a DeviceSelectionResult, MessageWindowResult or InputWindowResult
 * stored in viewModel.Result, after which SelectCommand runs and the window closes. The
 * hasCalledCallback flag, shared by the message and close handlers, lets a window closed without
 * any page action still report a cancel, while a page action is not followed by a second,
 * cancelling result.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.IdentityProviders;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClientMac.DeviceSelectionDialogTemplates;
using FenriVo.SmartClientMac.View;
using FenriVo.SmartClientMac.WebView;
using FenriVo.SmartClientMac.WebView.Serialization;
using FenriVo.Utility.System;
using Unity;
using WebKit;

// ReSharper disable once CheckNamespace

namespace FenriVo.SmartClientMac;

[Register("DeviceSelectionController")]
public class DeviceSelectionController : NSViewController, IUnityContainerAcceptor
{
  [Outlet] private WebKit.WKWebView webKitWebView { get; set; }

  private ILogger logger;
  private IDeviceSelectionViewModel viewModel;
  private bool hasCalledCallback;

  /// <summary>
  /// Applied to every message from the page; StringEnumConverter lets the Action enum be read from
  /// its name as well as from a number.
  /// </summary>
  private readonly JsonSerializerSettings jsonSerializerSettings = new() { Converters = { new StrongTypeJsonConverter(), new StringEnumConverter() } };

  /// <summary>
  /// Both LazyAsync fields defer the service lookup and its asynchronous call until a template asks
  /// for the value; the resource catalog is handed only to message windows and the sign-up URI only
  /// to input windows.
  /// </summary>
  private LazyAsync<IResourceCatalog> resourceCatalog;

  private LazyAsync<Uri> publicSignUpUri;

  // Called when created from unmanaged code
  public DeviceSelectionController(ObjCRuntime.NativeHandle handle)
    : base(handle)
  {
  }

  /// <summary>
  /// As an async void method, Accept returns to its caller at the first await, so the caller cannot
  /// wait for the page to load or catch an exception from building the HTML. Fields are assigned
  /// first because the handlers wired below read them.
  /// </summary>
  public async void Accept(IUnityContainer container)
  {
    logger = container.Resolve<ILogger>();
    viewModel = container.Resolve<IDeviceSelectionViewModel>();

    resourceCatalog = LazyAsync.Create<IResourceCatalog>(() => container.Resolve<IResourceCatalogService>()
      .FindResourceCatalogAsync(CancellationToken.None));

    publicSignUpUri = LazyAsync.Create(() => container.Resolve<IIdentityProviderService>()
      .FindPublicSignUpUriAsync(CancellationToken.None));

    // Reset before any handler is attached, so a fresh page starts with no result reported.
    hasCalledCallback = false;
    // Every call here returns the web view, so the chain configures one view; page messages reach
    // HandleDeviceSelection, and closing goes through HandleShouldClose and HandleWillClose.
    WKWebView webView = webKitWebView
      .AddDebugger(logger)
      .AddConsoleLog(logger)
      .AddOpenLinkInExternalBrowser(logger)
      .HandleDeviceSelection(HandleDeviceSelection, logger)
      .HandleClose(View, HandleShouldClose, HandleWillClose, logger)
      .HandleNavigation(this, _ => { }, logger);

    string htmlString = await GetHtmlStringAsync(viewModel.Information.Value);
    webView.LoadHtmlString(htmlString, new NSUrl("file:///"));
  }

  #region ViewController

  public override void ViewDidAppear()
  {
    base.ViewDidAppear();
    // Uses View.Window, so the view must already be in a window, which it is once it has appeared.
    Localize();
  }

  #endregion

  #region Handle

  /// <summary>
  /// The raw message is parsed twice: first as MessageBase only to read Action, then, for the two
  /// print actions, as DeviceSelectionMessage to read the parameters. After a handled action the
  /// flag is set and the window closes; an unknown Action throws before either happens, leaving the
  /// window open.
  /// </summary>
  public void HandleDeviceSelection(string message)
  {
    MessageBase messageBase = JsonConvert.DeserializeObject<MessageBase>(message, jsonSerializerSettings);

    switch (messageBase.Action)
    {
      case DeviceSelectionWindowAction.DirectPrint:
        DeviceSelectionMessage deviceSelectionMessage =
          JsonConvert.DeserializeObject<DeviceSelectionMessage>(message, jsonSerializerSettings);
        // Minutes become a TimeSpan, e.g. TimeToRememberMinutes 30 gives 00:30:00; a missing value
        // stays null.
        TimeSpan? timeToRememberDirectPrintChoice = deviceSelectionMessage.Parameters.TimeToRememberMinutes.HasValue
          ? TimeSpan.FromMinutes((double)deviceSelectionMessage.Parameters.TimeToRememberMinutes)
          : (TimeSpan?)null;

        TriggerOutputJobToDirectPrint(deviceSelectionMessage.Parameters.PrinterId, timeToRememberDirectPrintChoice);
        break;

      case DeviceSelectionWindowAction.SecurePrint:
        DeviceSelectionMessage securePrintDeviceSelectionMessage =
          JsonConvert.DeserializeObject<DeviceSelectionMessage>(message, jsonSerializerSettings);
        TimeSpan? timeToRememberSecurePrintChoice = securePrintDeviceSelectionMessage.Parameters.TimeToRememberMinutes.HasValue
          ? TimeSpan.FromMinutes((double)securePrintDeviceSelectionMessage.Parameters.TimeToRememberMinutes)
          : (TimeSpan?)null;

        // The secure print message's PrinterId is not used; only the remember duration is passed
        // on.
        TriggerOutputJobToSecurePrint(timeToRememberSecurePrintChoice);
        break;

      case DeviceSelectionWindowAction.Continue:
        // InputValue is passed for every Continue, but ContinueJob stores it only for input
        // windows.
        ContinueJob(messageBase.InputValue);

        break;

      case DeviceSelectionWindowAction.Cancel:
        CancelJob();
        break;

      default:
        throw new InvalidEnumArgumentException(nameof(messageBase.Action), (int)messageBase.Action, typeof(DeviceSelectionAction));
    }

    // Set before closing so that HandleWillClose treats the result as already reported and does
    // not add a cancel.
    this.hasCalledCallback = true;
    this.View.Window.Close();
  }

  #endregion

  private void Localize()
  {
    View.Window.Title = DeviceSelectionDialog.Title;
  }

  /// <summary>
  /// The pattern arms are tried in order, so parameters implementing more than one of these
  /// interfaces get the first matching template. Only the device selection template is built
  /// synchronously; any other parameter type throws InvalidOperationException.
  /// </summary>
  private async Task<string> GetHtmlStringAsync(IDeviceSelectionInformation deviceSelectionInformation)
  {
    DeviceSelectionDialogTemplateBase template = deviceSelectionInformation.Parameters switch
    {
      IDeviceSelectionParameters parameters => DeviceSelectionDialogTemplateFactory.GetDeviceSelectionTemplate(parameters),
      IMessageWindowParameters parameters => await DeviceSelectionDialogTemplateFactory.GetMessageWindowTemplateAsync(parameters, this.resourceCatalog),
      IInputWindowParameters parameters => await DeviceSelectionDialogTemplateFactory.GetInputWindowTemplateAsync(parameters, this.publicSignUpUri),
      _ => throw new InvalidOperationException("Unexpected parameters type.")
    };

    return template.GetHtmlContent(deviceSelectionInformation);
  }

  private void TriggerOutputJobToDirectPrint(DeviceId printerId, TimeSpan? timeToRememberChoice)
  {
    // Every handler in this class assigns viewModel.Result before executing SelectCommand.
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
    viewModel.Result = new DeviceSelectionResult
    {
      Action = DeviceSelectionAction.SecurePrint,
      SelectedDeviceId = null,
      TimeToRememberChoice = timeToRememberChoice
    };

    viewModel.SelectCommand.Execute();
  }

  /// <summary>
  /// Only message and input windows get a new result; for device selection parameters Result is
  /// left as it was, yet SelectCommand still executes.
  /// </summary>
  private void ContinueJob(string? inputValue)
  {
    IDeviceSelectionWindowParameters windowParameters = viewModel.Information.Value.Parameters;
    switch (windowParameters)
    {
      case IMessageWindowParameters:
        viewModel.Result = new MessageWindowResult { Action = MessageWindowAction.Continue };
        break;
      case IInputWindowParameters:
        viewModel.Result = new InputWindowResult { Action = MessageWindowAction.Continue, InputValue = inputValue };
        break;
    }

    viewModel.SelectCommand.Execute();
  }

  /// <summary>
  /// Each of the three window kinds gets its own cancel result, with the input window's value set
  /// to null. A parameter type matching none of them leaves Result unchanged before SelectCommand
  /// executes.
  /// </summary>
  private void CancelJob()
  {
    IDeviceSelectionWindowParameters windowParameters = viewModel.Information.Value.Parameters;
    switch (windowParameters)
    {
      case IDeviceSelectionParameters:
        viewModel.Result = new DeviceSelectionResult
        {
          Action = DeviceSelectionAction.Cancel,
          SelectedDeviceId = null,
          TimeToRememberChoice = null
        };
        break;
      case IMessageWindowParameters:
        viewModel.Result = new MessageWindowResult { Action = MessageWindowAction.Cancel };
        break;
      case IInputWindowParameters:
        viewModel.Result = new InputWindowResult { Action = MessageWindowAction.Cancel, InputValue = null };
        break;
    }

    viewModel.SelectCommand.Execute();
  }

  /// <summary>
  /// Closes the window itself and returns true, so the close is always allowed.
  /// </summary>
  private bool HandleShouldClose()
  {
    View.Window.Close();
    return true;
  }

  /// <summary>
  /// Handles a close that no page action preceded: the flag is set before CancelJob so a further
  /// close notification does not cancel twice.
  /// </summary>
  private void HandleWillClose()
  {
    // clicking on the close button
    if (!this.hasCalledCallback)
    {
      this.logger.Info("Calling callback for `" + GetWindowTypeString() + "` window due to external window close in DeviceSelectionController");
      this.hasCalledCallback = true;
      CancelJob();
    }
  }

  /// <summary>
  /// Returns the State of whichever parameter type is present, used only to name the window in the
  /// log message.
  /// </summary>
  private string GetWindowTypeString()
  {
    IDeviceSelectionWindowParameters windowParameters = viewModel.Information.Value.Parameters;

    return windowParameters switch
    {
      IMessageWindowParameters parameters => parameters.State.ToString(),
      IDeviceSelectionParameters parameters => parameters.State.ToString(),
      IInputWindowParameters parameters => parameters.State.ToString(),
      _ => "(unknown window type)"
    };
  }

  /// <summary>
  /// Disposes the web view outlet and clears the reference so a second call does nothing.
  /// </summary>
  private void ReleaseDesignerOutlets()
  {
    if (webKitWebView != null)
    {
      webKitWebView.Dispose();
      webKitWebView = null;
    }
  }
}
