/*
 * Builds one FlagProvider from the run mode and registers it as the IFlagProvider instance. The
 * services controller and smart client services share one condition. For
 * SmartClientWithIppForUniflowOnline this sets every flag on except IPP services and secure print
 * queue monitoring. For IppServerForUniflowServer only IPP services and the IPP controller are on.
 */
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Configuration.Implementation;
using Unity;

namespace FenriVo.SmartClient.Data.Configuration
{
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterCommonConfigurationData(this IUnityContainer container, RunMode runMode)
        {
            var flagProvider = new FlagProvider(
                enableServicesController: (runMode == RunMode.SmartClientForUniflowOnline || runMode == RunMode.SmartClientWithIppForUniflowOnline),
                enableIppServices: ( runMode == RunMode.IppServerForUniflowServer),
                enableSmartClientServices: (runMode == RunMode.SmartClientForUniflowOnline || runMode == RunMode.SmartClientWithIppForUniflowOnline),
                enableIppController: (runMode == RunMode.IppServerForUniflowServer || runMode == RunMode.SmartClientWithIppForUniflowOnline),
                enableUniversalOutputQueueViaIpp: (runMode == RunMode.SmartClientWithIppForUniflowOnline),
                enableMonitorSecurePrintQueues: (runMode == RunMode.SmartClientForUniflowOnline));

            container.RegisterInstance<IFlagProvider>(flagProvider);

            return container;
        }
    }
}
