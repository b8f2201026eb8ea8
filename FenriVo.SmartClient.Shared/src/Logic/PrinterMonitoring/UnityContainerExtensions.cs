/*
 * Registers one IFlagProvider whose flags are all derived from the run mode, and returns the
 * container so calls can be chained.
 */
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;
using Unity;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public static class UnityContainerExtensions
{
    public static IUnityContainer RegisterCommonConfigurationData(this IUnityContainer container,
        RunMode runMode)
    {
        // Pull print is on only for the two run modes tested here, and this one value fills both
        // the first and third flags.
        var pullPrintEnabled = runMode == RunMode.SmartClientForUniflowOnline || runMode == RunMode.SmartClientWithIppForUniflowOnline;
        FlagProvider flagProvider = new(pullPrintEnabled,
            runMode == RunMode.IppServerForUniflowServer,
            pullPrintEnabled,
            runMode is RunMode.IppServerForUniflowServer or RunMode.SmartClientWithIppForUniflowOnline,
            // UNI:OnlineのオプションではログインIDを履歴へ表示する
            runMode == RunMode.SmartClientWithIppForUniflowOnline,
            runMode == RunMode.SmartClientForUniflowOnline
            );

        container.RegisterInstance<IFlagProvider>(flagProvider);

        return container;
    }
}
