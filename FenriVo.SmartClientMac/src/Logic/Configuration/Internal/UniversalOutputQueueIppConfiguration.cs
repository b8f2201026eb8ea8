/*
 * Keeps the IPP universal output queue settings in an encrypted file that only its owner may read
 * and write. The constructor loads the file when its folder exists; otherwise it creates the
 * folder and keeps the defaults. It then subscribes to the base ConfigurationChanged event, so
 * later changes are saved. Update replaces every value at once and calls
 * NotifyConfigurationChanged. That raises the base event, which causes the save, and then this
 * class's own event.
 */
using System.Collections.Immutable;
using System.Linq;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Devices.Internal;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal;

internal sealed class UniversalOutputQueueIppConfiguration : EncryptedFileBasedConfiguration, IUniversalOutputQueueIppConfiguration
{
    public UniversalOutputQueueIppConfiguration(ISystemConfiguration systemConfiguration) :
        base(FilePermission.ReadWriteOwner)
    {
        // Directory! assumes the configured file path has a parent folder.
        if (systemConfiguration.UniversalOutputQueueIppConfigurationPath.Directory!.Exists)
        {
            LoadWithFallback(systemConfiguration.UniversalOutputQueueIppConfigurationPath);
        }
        else
        {
            systemConfiguration.UniversalOutputQueueIppConfigurationPath.Directory.Create();
        }

        // Subscribed after loading, so the save handler is in place for every change made through
        // Update.
        base.ConfigurationChanged += (_, _) =>
        {
            SaveWithFallback(systemConfiguration.UniversalOutputQueueIppConfigurationPath);
        };
    }

    /// <summary>
    /// Hides the base event with new. Handlers attached through this class's type receive it from
    /// NotifyConfigurationChanged below; handlers attached through the base type receive the base
    /// event.
    /// </summary>
    public new event EventHandler? ConfigurationChanged;

    IImmutableList<IIppPrinter> IUniversalOutputQueueIppConfiguration.Printers => Printers.ToImmutableList<IIppPrinter>();

    /// <summary>
    /// Stored as concrete IppPrinter for serialization; the interface view above converts it to
    /// IIppPrinter on each read.
    /// </summary>
    [JsonProperty("Printers")]
    private IImmutableList<IppPrinter> Printers { get; set; } = ImmutableList.Create<IppPrinter>();

    [JsonProperty("IsUniversalOutputQueueEnabled")]
    public bool IsUniversalOutputQueueEnabled { get; private set; }

    [JsonProperty("IsSecurePrintOptionEnabled")]
    public bool IsSecurePrintOptionEnabled { get; private set; }

    [JsonProperty("IsSelectionWindowAlwaysShown")]
    public bool IsSelectionWindowAlwaysShown { get; private set; } = true;

    [JsonProperty("IsZeroTrustConfigurationEnabled")]
    public bool IsZeroTrustConfigurationEnabled { get; private set; } = true;

    /// <summary>
    /// Holds 100000000 until a loaded file or Update sets another value; Update accepts any ulong,
    /// including 0.
    /// </summary>
    [JsonProperty("MaximumRequestPayloadLength")]
    public ulong MaximumRequestPayloadLength { get; private set; } = 100000000;


    void IUniversalOutputQueueIppConfiguration.Update(IImmutableList<IIppPrinter> printers, bool isUniversalOutputQueueEnabled,
        bool isSecurePrintOptionEnabled, bool isSelectionWindowAlwaysShown, bool isZeroTrustConfigurationEnabled, ulong maximumRequestPayloadLength)
    {
        printers.ThrowIfNull(nameof(printers));

        // Each printer must be an IppPrinter; any other IIppPrinter makes the cast throw
        // InvalidCastException during ToImmutableList, before any property changes.
        Printers = printers.Cast<IppPrinter>().ToImmutableList();
        IsUniversalOutputQueueEnabled = isUniversalOutputQueueEnabled;
        IsSecurePrintOptionEnabled = isSecurePrintOptionEnabled;
        IsSelectionWindowAlwaysShown = isSelectionWindowAlwaysShown;
        IsZeroTrustConfigurationEnabled = isZeroTrustConfigurationEnabled;
        MaximumRequestPayloadLength = maximumRequestPayloadLength;
        NotifyConfigurationChanged();
    }

    private void NotifyConfigurationChanged()
    {
        // The base notification runs first, so the save handler runs before listeners of this
        // class's event.
        base.NotifyConfigurationChanged();
        ConfigurationChanged?.Invoke(this, EventArgs.Empty);
    }
}
