/*
 * Keeps the emergency-mode settings, a budgeting flag and a list of PDF mailbox printers, in an
 * encrypted file at the path ISystemConfiguration gives. The constructor loads the file when its
 * directory exists and otherwise creates the directory. It then hooks ConfigurationChanged, so
 * each Update writes the file.
 */
using System.Collections.Immutable;
using System.Linq;

using Newtonsoft.Json;

using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Devices.Internal;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal;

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

		// The handler is attached after loading, so it only reacts to changes raised once
		// construction is done.
		ConfigurationChanged += (sender, args) => SaveWithFallback(systemConfiguration.EmergencyModeConfigurationPath);
	}

	[JsonProperty("IsBudgetingEnabled")]
	public bool IsBudgetingEnabled { get; private set; }

	[JsonProperty("Printers")]
	private IImmutableList<PdfMailboxPrinter> Printers { get; set; } = ImmutableList.Create<PdfMailboxPrinter>();

	IImmutableList<IPdfMailboxPrinter> IEmergencyModeConfiguration.Printers => Printers.ToImmutableList<IPdfMailboxPrinter>();

	public void Update(bool isBudgetingEnabled, IImmutableList<IPdfMailboxPrinter> printers)
	{
		printers.ThrowIfNull(nameof(printers));

		IsBudgetingEnabled = isBudgetingEnabled;
		// An element of any other IPdfMailboxPrinter type makes Cast throw InvalidCastException
		// here. By then IsBudgetingEnabled is already set, but the event has not been raised, so
		// nothing is saved.
		Printers = printers.Cast<PdfMailboxPrinter>().ToImmutableList();
		NotifyConfigurationChanged();
	}
}
