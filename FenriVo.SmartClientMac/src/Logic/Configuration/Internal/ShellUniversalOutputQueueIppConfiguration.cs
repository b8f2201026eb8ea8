using System;
using System.Collections.Immutable;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
	/// <summary>
	/// Universal output queue configuration of the run mode without an IPP server: it keeps what the
	/// service sends in memory only and starts with no printers and every option off.
	/// </summary>
	public sealed partial class ShellUniversalOutputQueueIppConfiguration : IUniversalOutputQueueIppConfiguration
	{
		public ShellUniversalOutputQueueIppConfiguration()
		{
		}

		public event EventHandler? ConfigurationChanged;

		public IImmutableList<IIppPrinter> Printers { get; private set; } = ImmutableList<IIppPrinter>.Empty;

		public bool IsUniversalOutputQueueEnabled { get; private set; }

		public bool IsSecurePrintOptionEnabled { get; private set; }

		public bool IsSelectionWindowAlwaysShown { get; private set; }

		public bool IsZeroTrustConfigurationEnabled { get; private set; }

		public ulong MaximumRequestPayloadLength { get; private set; }

		public void Update(IImmutableList<IIppPrinter> printers, bool isUniversalOutputQueueEnabled, bool isSecurePrintOptionEnabled,
			bool isSelectionWindowAlwaysShown, bool isZeroTrustConfigurationEnabled, ulong maximumRequestPayloadLength)
		{
			Printers = printers;
			IsUniversalOutputQueueEnabled = isUniversalOutputQueueEnabled;
			IsSecurePrintOptionEnabled = isSecurePrintOptionEnabled;
			IsSelectionWindowAlwaysShown = isSelectionWindowAlwaysShown;
			IsZeroTrustConfigurationEnabled = isZeroTrustConfigurationEnabled;
			MaximumRequestPayloadLength = maximumRequestPayloadLength;
			ConfigurationChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
