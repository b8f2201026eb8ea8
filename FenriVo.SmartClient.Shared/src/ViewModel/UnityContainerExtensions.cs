/*
 * Registers each view model interface against its implementation in a Unity container, so callers
 * resolve view models only through the interfaces.
 */
using FenriVo.SmartClient.Shared.ViewModel.Internal;
using Unity;

namespace FenriVo.SmartClient.Shared.ViewModel;

public static class UnityContainerExtensions {
    public static IUnityContainer RegisterViewModel(this IUnityContainer container) {
        // PerContainer lifetime makes the container build each view model once and hand that same
        // instance to every resolve; the container is returned so further registrations can be
        // chained.
        return container.RegisterType<IMainViewModel, MainViewModel>(Unity.TypeLifetime.PerContainer)
                        .RegisterType<IAboutViewModel, AboutViewModel>(Unity.TypeLifetime.PerContainer)
                        .RegisterType<IConnectUfoDialogViewModel, ConnectUfoDialogViewModel>(Unity.TypeLifetime.PerContainer)
                        .RegisterType<IWebSubmissionViewModel, WebSubmissionViewModel>(Unity.TypeLifetime.PerContainer)
                        .RegisterType<IDeviceSelectionViewModel, DeviceSelectionViewModel>(Unity.TypeLifetime.PerContainer);
    }
}
