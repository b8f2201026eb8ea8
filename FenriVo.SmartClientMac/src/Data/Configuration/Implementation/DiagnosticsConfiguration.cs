/*
 * Stores the diagnostics upload switch; Newtonsoft.Json sets it through the private setter, while
 * other code uses Update, which raises ConfigurationChanged.
 */
using System;
using Newtonsoft.Json;
using FenriVo.SmartClient.Data.Configuration.Abstraction;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
	internal sealed class DiagnosticsConfiguration : IDiagnosticsConfiguration
	{
		[JsonConstructor]
		public DiagnosticsConfiguration()
		{
		}

		[JsonProperty(nameof(IsDiagnosticsUploadEnabled))]
		public bool IsDiagnosticsUploadEnabled { get; private set; }

		public event EventHandler ConfigurationChanged;

		private void NotifyConfigurationChanged()
			=> ConfigurationChanged?.Invoke(this, EventArgs.Empty);

		/// <summary>
		/// Assigns before notifying so handlers read the new value; fires even when the value is
		/// unchanged.
		/// </summary>
		public void Update(bool isDiagnosticsUploadEnabled)
		{
			IsDiagnosticsUploadEnabled = isDiagnosticsUploadEnabled;
			NotifyConfigurationChanged();
		}
	}
}
