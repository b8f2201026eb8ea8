/*
 * Carries six feature switches that are fixed at construction; no property can change afterwards,
 * so every reader of one instance sees the same settings.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal
{
    public sealed class FlagProvider : IFlagProvider
    {
        /// <summary>
        /// Each argument maps one-to-one onto the property of the same name; no combination is
        /// checked or rejected.
        /// </summary>
        public FlagProvider(bool enableServicesController, bool enableIppServices, bool enableSmartClientServices, bool enableIppController, bool enableUniversalOutputQueueViaIpp, bool enableMonitorSecurePrintQueues)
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
