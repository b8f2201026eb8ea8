/*
 * Keeps the emergency-mode budgeting flag and the list of PDF mailbox printers in an owner-only
 * file, encrypted when a key is available. The constructor loads the file when its folder exists,
 * and otherwise creates the folder and keeps the defaults. It then subscribes so that every Update
 * writes the whole object back through SaveWithFallback.
 */
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Devices.Internal;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    /// <summary>
    /// The class represents emergency mode configuration in the version for Mac.
    /// </summary>
    internal sealed class EmergencyModeConfiguration : EncryptedFileBasedConfiguration, IEmergencyModeConfiguration
    {
        public EmergencyModeConfiguration(ISystemConfiguration systemConfiguration)
            : base(FilePermission.ReadWriteOwner)
        {
            if (systemConfiguration.EmergencyModeConfigurationPath.Directory.Exists)
            {
                LoadWithFallback(systemConfiguration.EmergencyModeConfigurationPath);
            }
            else
            {
                systemConfiguration.EmergencyModeConfigurationPath.Directory.Create();
            }

            // Every later change notification rewrites the file at the same path.
            ConfigurationChanged += (sender, args) =>
                SaveWithFallback(systemConfiguration.EmergencyModeConfigurationPath);
        }

        [JsonProperty(nameof(IsBudgetingEnabled))]
        public bool IsBudgetingEnabled { get; private set; }

        [JsonProperty(nameof(Printers))]
        private IImmutableList<PdfMailboxPrinter> Printers { get; set; } = ImmutableList.Create<PdfMailboxPrinter>();

        /// <summary>
        /// The interface view copies the stored list into a new list typed by the interface.
        /// </summary>
        IImmutableList<IPdfMailboxPrinter> IEmergencyModeConfiguration.Printers =>
            Printers.ToImmutableList<IPdfMailboxPrinter>();

        public void Update(bool isBudgetingEnabled, IImmutableList<IPdfMailboxPrinter> printers)
        {
            printers.ThrowIfNull(nameof(printers));

            IsBudgetingEnabled = isBudgetingEnabled;
            // Each element must be a PdfMailboxPrinter; any other implementation makes Cast throw
            // InvalidCastException here, after the budgeting flag is assigned and before any
            // notification is raised.
            Printers = printers.Cast<PdfMailboxPrinter>().ToImmutableList();

            NotifyConfigurationChanged();
        }
    }
}
