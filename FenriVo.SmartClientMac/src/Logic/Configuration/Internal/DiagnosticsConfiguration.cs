/*
 * Holds whether diagnostics upload is enabled, filled from JSON by its owner, and raises
 * ConfigurationChanged after each Update so the owner can persist it.
 */
using System;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Configuration;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    /// <summary>
    /// The class represents diagnostic configuration of peer in the version for Mac.
    /// </summary>
    internal sealed class DiagnosticsConfiguration : IDiagnosticsConfiguration
    {
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Parameterless so the serializer can create it; the flag starts as false.
        /// </summary>
        [JsonConstructor]
        public DiagnosticsConfiguration()
        {
        }

        [JsonProperty(nameof(IsDiagnosticsUploadEnabled))]
        public bool IsDiagnosticsUploadEnabled { get; private set; }

        private void NotifyConfigurationChanged()
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Update(bool isDiagnosticsUploadEnabled)
        {
            IsDiagnosticsUploadEnabled = isDiagnosticsUploadEnabled;

            // Raised even when the value did not change.
            NotifyConfigurationChanged();
        }
    }
}
