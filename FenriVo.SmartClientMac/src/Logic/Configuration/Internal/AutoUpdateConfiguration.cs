/*
 * Stores whether an update is launched at start, filled from JSON through the attributed private
 * setter. Update raises ConfigurationChanged on every call, even when the value is unchanged.
 */
using System;

using FenriVo.SmartClient.Shared.Logic.Configuration;
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
	public class AutoUpdateConfiguration : IAutoUpdateConfiguration
	{
		public event EventHandler? ConfigurationChanged;

		[JsonProperty(nameof(LaunchUpdateOnStart))]
		public bool LaunchUpdateOnStart { get; private set; }

		public void Update(bool launchUpdateOnStart)
		{
			LaunchUpdateOnStart = launchUpdateOnStart;
			NotifyConfigurationChanged();
		}

		private void NotifyConfigurationChanged()
		{
			ConfigurationChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
