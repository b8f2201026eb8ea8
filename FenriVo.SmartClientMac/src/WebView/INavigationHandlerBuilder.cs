using System;

namespace FenriVo.SmartClientMac.WebView;

/// <summary>
/// Lets callers set the navigation callbacks before the delegate is attached; each setter replaces
/// the earlier callback.
/// </summary>
public interface INavigationHandlerBuilder
{
    /// <summary>
    /// Add callback handler that will be called if navigation to the requested page fails
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    INavigationHandlerBuilder SetOfflineAction(Action action);

    /// <summary>
    /// Add callback handler that will be called when navigation is finished
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    INavigationHandlerBuilder SetFinishAction(Action action);
}
