/*
 * Holds the diagnostics-upload switch. Json.NET builds it through the marked parameterless
 * constructor and fills the private setter, and Update raises ConfigurationChanged after every
 * call, even when the value is unchanged.
 */
using System;

using Newtonsoft.Json;

using FenriVo.SmartClient.Shared.Logic.Configuration;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal;

internal sealed class DiagnosticsConfiguration : IDiagnosticsConfiguration
{
	[JsonConstructor]
	public DiagnosticsConfiguration()
	{ }

	public event EventHandler? ConfigurationChanged;

	[JsonProperty("IsDiagnosticsUploadEnabled")]
	public bool IsDiagnosticsUploadEnabled { get; private set; }

	private void NotifyConfigurationChanged()
	{
		ConfigurationChanged?.Invoke(this, EventArgs.Empty);
	}

	public void Update(bool isDiagnosticsUploadEnabled)
	{
		IsDiagnosticsUploadEnabled = isDiagnosticsUploadEnabled;
		NotifyConfigurationChanged();
	}
}
