/*
 * Holds six feature switches that are each set once in the constructor and exposed read-only, so a
 * flag cannot change while the instance lives. The run-mode registration code builds the single
 * instance with named arguments, so adding a flag means adding a parameter and an argument there
 * too.
 */
using FenriVo.SmartClient.Data.Configuration.Abstraction;

namespace FenriVo.SmartClient.Data.Configuration.Implementation
{
    public sealed class FlagProvider : IFlagProvider
    {
        public FlagProvider(
            bool enableServicesController,
            bool enableIppServices,
            bool enableSmartClientServices,
            bool enableIppController,
            bool enableUniversalOutputQueueViaIpp,
            bool enableMonitorSecurePrintQueues)
        {
            EnableServicesController = enableServicesController;
            EnableIppServices = enableIppServices;
            EnableSmartClientServices = enableSmartClientServices;
            EnableIppController = enableIppController;
            EnableUniversalOutputQueueViaIpp = enableUniversalOutputQueueViaIpp;
            EnableMonitorSecurePrintQueues = enableMonitorSecurePrintQueues;
        }

        public bool EnableServicesController { get; }
        public bool EnableIppServices { get; }
        public bool EnableSmartClientServices { get; }
        public bool EnableIppController { get; }
        public bool EnableUniversalOutputQueueViaIpp { get; }
        public bool EnableMonitorSecurePrintQueues { get; }
    }
}
