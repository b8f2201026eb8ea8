namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using JetBrains.Annotations;

    /// <summary>
    /// Central interface for arbitrary configuration on/off switches (flags) that control the applications behavior.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access the feature(s)-in-progress switches.")]
    public interface IFlagProvider
    {
        /// <summary>Gets a value indicating whether "Services" controller is active.</summary>
        bool EnableServicesController { get; }

        /// <summary>Gets a value indicating whether SMARTClient IPP services are active.</summary>
        bool EnableIppServices { get; }

        /// <summary>Gets a value indicating whether SMARTClient services are active.</summary>
        bool EnableSmartClientServices { get; }

        /// <summary>Gets a value indicating whether "Ipp" controller is active.</summary>
        bool EnableIppController { get; }

        /// <summary>Gets a value indicating whether "Universal Output Queue Via Ipp" service is active.</summary>
        bool EnableUniversalOutputQueueViaIpp { get; }

        /// <summary>Gets a value indicating whether "Monitor secure print queues" service is active.</summary>
        bool EnableMonitorSecurePrintQueues { get; }
    }
}
