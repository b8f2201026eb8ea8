/*
 * Registers each view model interface with its implementation in a Unity container and returns the
 * same container, so the call can be chained with other registrations.
 */
namespace FenriVo.SmartClient.ViewModel
{
    using Abstraction;
    using Unity;

    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterViewModel(this IUnityContainer container)
        {
            // PerContainer gives one instance per container, so every resolution of, for example,
            // IMainViewModel returns the same object with the same event subscriptions.
            return container.RegisterType<IMainViewModel, Implementation.MainViewModel>(TypeLifetime.PerContainer).
                             RegisterType<IStatusViewModel, Implementation.StatusViewModel>(TypeLifetime.PerContainer).
                             RegisterType<IConnectUFODialogViewModel, Implementation.ConnectUFODialogViewModel>(TypeLifetime.PerContainer).
                             RegisterType<IWebSubmissionViewModel, Implementation.WebSubmissionViewModel>(TypeLifetime.PerContainer).
                             RegisterType<IDeviceSelectionViewModel, Implementation.DeviceSelectionViewModel>(TypeLifetime.PerContainer);
        }
    }
}
