/*
 * Registers the Mac-specific logic services in the Unity container, each with one shared instance
 * per container. Proxy credentials and localization are registered for every run mode. What else
 * is added depends on the run mode passed in.
 */
using System.Diagnostics.CodeAnalysis;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Localization;
using FenriVo.SmartClientMac.Logic.Cups;
using FenriVo.SmartClientMac.Logic.Cups.Internal;
using FenriVo.SmartClientMac.Logic.Http.Internal;
using FenriVo.SmartClientMac.Logic.Localization.Internal;

namespace FenriVo.SmartClientMac.Logic;

using Unity;

internal static class UnityContainerExtensions
{
  [SuppressMessage("Style", "IDE0010:Add missing cases")]
  [SuppressMessage("Style", "IDE0072:Add missing cases")]
  [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity")]
  public static IUnityContainer RegisterLogicForMac(
    this IUnityContainer container,
    RunMode runMode)
  {
    container
      .RegisterType<IProxyCredentialProvider, KeyRingProxyCredentialProvider>(TypeLifetime.PerContainer)
      .RegisterType<ILocalizationProvider, LocalizationProvider>(TypeLifetime.PerContainer);

    // The print-system handler and socket connector exist only in the two run modes that take the
    // print system's jobs; the IPP server mode leaves them unregistered.
    switch (runMode)
    {
      // Both cases share one registration block; any other run mode falls through the switch and
      // registers nothing more.
      case RunMode.SmartClientForUniflowOnline:
      case RunMode.SmartClientWithIppForUniflowOnline:
        container
          .RegisterType<ICupsRequestHandler, CupsRequestHandler>(TypeLifetime.PerContainer)
          .RegisterType<ICupsBackendConnector, CupsBackendConnector>(TypeLifetime.PerContainer);
        break;
    }

    // Returns the same container so registration calls can be chained.
    return container;
  }
}
