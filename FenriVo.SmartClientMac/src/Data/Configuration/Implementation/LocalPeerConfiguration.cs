/*
 * Holds the per-user peer settings in local.peer.conf as four nested sections: authorization,
 * registration, printer monitoring and diagnostics. The constructor loads the file, or creates its
 * folder if the folder is missing. It then arranges for a change in any section to bubble up to
 * this object and save the whole file. A blank management server is filled in from the peer
 * configuration's domain name. Callers reach the sections only through the explicit
 * ILocalPeerConfiguration members.
 */
using Newtonsoft.Json;

using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.Utility.Contracts;

using System;
using System.IO;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
    /// <summary>
    /// This contains all settings that are never changed by the UosCommServer but only by the end user.
    /// Only the UniFlowOnlineDomainName (and Authorization.ServerPublicSigningKey) or Registration.ManagementServer (or Authorization.ServerPublicSigningKey) may be changed (each one independent of the other).
    /// The information will be loaded from global.conf, unless the property is defined in local.conf.
    /// </summary>
    internal sealed class LocalPeerConfiguration : Configuration, ILocalPeerConfiguration
    {
        /// <summary>
        /// The section objects are created once and are get-only, so the event wiring in the
        /// constructor stays attached to the same instances for the object's lifetime.
        /// </summary>
        [JsonProperty("Authorization")]
        private AuthorizationConfiguration Authorization { get; } = new AuthorizationConfiguration();

        [JsonProperty("Registration")]
        private RegistrationConfiguration Registration { get; } = new RegistrationConfiguration();

        [JsonProperty("PrinterMonitoring")]
        private PrinterMonitoringConfiguration PrinterMonitoring { get; } = new PrinterMonitoringConfiguration();

        [JsonProperty("Diagnostics")]
        private DiagnosticsConfiguration Diagnostics { get; } = new DiagnosticsConfiguration();

        public LocalPeerConfiguration(ISystemConfiguration systemConfiguration, IPeerConfiguration peerConfiguration) : base(FilePermission.ReadWriteOwner)
        {
            // Loading is attempted only when the folder exists. On a fresh install the folder is
            // created instead, and the sections keep their initial values.
            if (systemConfiguration.LocalPeerConfigurationPath.Directory.Exists)
            {
                Load(systemConfiguration.LocalPeerConfigurationPath);
            }
            else
            {
                systemConfiguration.LocalPeerConfigurationPath.Directory.Create();
            }

            // Any change to this object rewrites the whole local peer file.
            ConfigurationChanged += (sender, args) => Save(systemConfiguration.LocalPeerConfigurationPath);

            // One shared handler forwards each section's change event into this object's own
            // notification. A change inside any section therefore reaches the Save handler above.
            EventHandler notifyConfigurationChangedHandler = (sender, args) => NotifyConfigurationChanged();
            Authorization.ConfigurationChanged += notifyConfigurationChangedHandler;
            Registration.ConfigurationChanged += notifyConfigurationChangedHandler;
            PrinterMonitoring.ConfigurationChanged += notifyConfigurationChangedHandler;
            Diagnostics.ConfigurationChanged += notifyConfigurationChangedHandler;

            // The save handlers are already attached at this point, so any change notification
            // this update raises is written to disk.
            if (String.IsNullOrWhiteSpace(Registration.ManagementServer))
            {
                Registration.UpdateManagementServer(peerConfiguration.UniFlowOnlineDomainName);
            }
        }

        #region ILocalPeerConfiguration Members

        /// <summary>
        /// The sections are exposed only through the interface, by their interface types, while
        /// Json.NET still sees the private properties.
        /// </summary>
        IAuthorizationConfiguration ILocalPeerConfiguration.Authorization => Authorization;

        IRegistrationConfiguration ILocalPeerConfiguration.Registration => Registration;

        IPrinterMonitoringConfiguration ILocalPeerConfiguration.PrinterMonitoring => PrinterMonitoring;

        IDiagnosticsConfiguration ILocalPeerConfiguration.Diagnostics => Diagnostics;

        #endregion
    }
}
