namespace FenriVo.SmartClientMac.WebView;

/// <summary>
/// Represents a builder for configuring navigation handlers with custom actions for offline and finish events.
/// </summary>
public interface INavigationHandlerBuilder
{
    /// <summary>
    /// Sets the action to be performed when the application goes offline.
    /// </summary>
    /// <param name="action">The action to be performed when the application goes offline.</param>
    /// <returns>An instance of <see cref="INavigationHandlerBuilder"/> that can be used to further configure the navigation handler.</returns>
    INavigationHandlerBuilder SetOfflineAction(Action action);
    
    /// <summary>
    /// Sets the action to be performed when the navigation is finished.
    /// </summary>
    /// <param name="action">The action to be performed when the navigation is finished.</param>
    /// <returns>An instance of <see cref="INavigationHandlerBuilder"/> that can be used to further configure the navigation handler.</returns>
    INavigationHandlerBuilder SetFinishAction(Action action);
}
