/*
 * Gathers five child configurations (authorization, auto-update, registration, printer monitoring
 * and diagnostics) into one owner-only file, encrypted when a key is available. After loading, a
 * change raised by any child is passed on as this object's change, which rewrites the whole file.
 * During construction, an empty management server is filled from a domain name taken from the peer
 * configuration.
 */
using System;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Configuration;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    /// <summary>
    /// The class represents local peer configuration in the version for Mac.
    /// </summary>
    internal sealed class LocalPeerConfiguration : EncryptedFileBasedConfiguration, ILocalPeerConfiguration
    {
        public LocalPeerConfiguration(ISystemConfiguration systemConfiguration,
            IPeerConfiguration peerConfiguration)
            : base(FilePermission.ReadWriteOwner)
        {
            if (systemConfiguration.LocalPeerConfigurationPath.Directory.Exists)
            {
                LoadWithFallback(systemConfiguration.LocalPeerConfigurationPath);
            }
            else
            {
                systemConfiguration.LocalPeerConfigurationPath.Directory.Create();
            }

            ConfigurationChanged += (sender, args) =>
                SaveWithFallback(systemConfiguration.LocalPeerConfigurationPath);

            // Populate fills the existing child objects rather than replacing them, because the
            // properties have no setters, so handlers attached here stay on the live instances.
            var childConfigurationChanged = new EventHandler((sender, args) => NotifyConfigurationChanged());
            Authorization.ConfigurationChanged += childConfigurationChanged;
            AutoUpdate.ConfigurationChanged += childConfigurationChanged;
            Registration.ConfigurationChanged += childConfigurationChanged;
            PrinterMonitoring.ConfigurationChanged += childConfigurationChanged;
            Diagnostics.ConfigurationChanged += childConfigurationChanged;

            if (string.IsNullOrWhiteSpace(Registration.ManagementServer))
            {
                // Runs after the handlers are attached, so any change notification from this
                // update reaches the save handler.
                Registration.UpdateManagementServer(peerConfiguration.UniFlowOnlineDomainName);
            }
        }

        /// <summary>
        /// Private to JSON and this class; consumers reach each child only through the explicit
        /// ILocalPeerConfiguration members below.
        /// </summary>
        [JsonProperty(nameof(Authorization))]
        private AuthorizationConfiguration Authorization { get; } = new AuthorizationConfiguration();

        [JsonProperty(nameof(AutoUpdate))]
        private AutoUpdateConfiguration AutoUpdate { get; } = new AutoUpdateConfiguration();

        [JsonProperty(nameof(Registration))]
        private RegistrationConfiguration Registration { get; } = new RegistrationConfiguration();

        [JsonProperty(nameof(PrinterMonitoring))]
        private PrinterMonitoringConfiguration PrinterMonitoring { get; } = new PrinterMonitoringConfiguration();

        [JsonProperty(nameof(Diagnostics))]
        private DiagnosticsConfiguration Diagnostics { get; } = new DiagnosticsConfiguration();

        IAuthorizationConfiguration ILocalPeerConfiguration.Authorization => Authorization;

        IRegistrationConfiguration ILocalPeerConfiguration.Registration => Registration;

        IPrinterMonitoringConfiguration ILocalPeerConfiguration.PrinterMonitoring => PrinterMonitoring;

        IDiagnosticsConfiguration ILocalPeerConfiguration.Diagnostics => Diagnostics;

        IAutoUpdateConfiguration ILocalPeerConfiguration.AutoUpdate => AutoUpdate;
    }
}
