namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;

    /// <summary>
    /// Holds configuration values used for UniversalOutputQueueIpp.
    /// </summary>
    [PublicAPI("This is the central interface for TDP-controlling code to access the UniversalOutputQueueIpp configuration.")]
    public interface IUniversalOutputQueueIppConfiguration
    {
        /// <summary>Gets configured printers.</summary>
        IReadOnlyList<IIppPrinter> Printers { get; }

        /// <summary>Gets a value indicating whether universal output queue is enabled.</summary>
        bool IsUniversalOutputQueueEnabled { get; }

        /// <summary>Gets a value indicating whether secure print option is enabled.</summary>
        bool IsSecurePrintOptionEnabled { get; }

        /// <summary>Gets a value indicating whether selection window is always shown.</summary>
        bool IsSelectionWindowAlwaysShown { get; }

        /// <summary>Gets a value indicating whether zero trust configuration is enabled.</summary>
        bool IsZeroTrustConfigurationEnabled { get; }

        /// <summary>Gets the maximum payloadlength for a zero trust job.</summary>
        ulong MaximumRequestPayloadLength { get; }

        /// <summary>
        /// Update settings in the configuration.
        /// </summary>
        /// <param name="printers">Printers</param>
        /// <param name="isUniversalOutputQueueEnabled">Is UOQ enabled?</param>
        /// <param name="isSecurePrintOptionEnabled">Is secure print enabled for UOQ?</param>
        /// <param name="isSelectionWindowAlwaysShown">Is UOQ selection window always shown?</param>
        /// <param name="isZeroTrustConfigurationEnabled">Is zero trust configuration enabled?</param>
        /// <param name="maximumRequestPayloadLength">Maximum payload for a zero trust job</param>
        void Update(IReadOnlyList<IIppPrinter> printers, bool isUniversalOutputQueueEnabled, bool isSecurePrintOptionEnabled, bool isSelectionWindowAlwaysShown, bool isZeroTrustConfigurationEnabled, ulong maximumRequestPayloadLength);

        /// <summary>Bring the object to its default state.</summary>
        void Invalidate();

        /// <summary>
        /// Runs the given action after the Changed event has terminated.
        ///
        /// This is useful when a configuration change can lead to a re-entrant state in which that same configuration is queried.
        /// </summary>
        void ResumeAfterChanged(Action resumeAction);
    }
}
