/*
 * Settings for the universal output queue over IPP: printers, feature flags and a request payload
 * size limit. Update replaces all of them and ConfigurationChanged reports it.
 */
using System;
using System.Collections.Immutable;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface IUniversalOutputQueueIppConfiguration
{
    event EventHandler? ConfigurationChanged;

    IImmutableList<IIppPrinter> Printers { get; }

    bool IsUniversalOutputQueueEnabled { get; }

    bool IsSecurePrintOptionEnabled { get; }

    bool IsSelectionWindowAlwaysShown { get; }

    bool IsZeroTrustConfigurationEnabled { get; }

    ulong MaximumRequestPayloadLength { get; }

    /// <summary>
    /// Every value is passed in each call, so a caller changing one flag must pass the current
    /// values of the rest.
    /// </summary>
    void Update(
        IImmutableList<IIppPrinter> printers,
        bool isUniversalOutputQueueEnabled,
        bool isSecurePrintOptionEnabled,
        bool isSelectionWindowAlwaysShown,
        bool isZeroTrustConfigurationEnabled,
        ulong maximumRequestPayloadLength);
}
