/*
 * Registers configuration objects in a Unity container, with one entry point for each situation
 * the program starts in: a normal run split by run mode, smart client or web submission
 * installation, run-mode determination and start-option determination. All entry points except
 * start-option determination register an ISystemConfiguration built from a fixed global folder and
 * a local folder. The local folder is the user's profile subfolder in running modes and the
 * current directory during installation, and the other configurations resolve it from the
 * container. Per-container types give one shared instance per container, while transient factories
 * run again on every resolve.
 */
using System;
using System.IO;

using FenriVo.SmartClient.Shared.Logic.Configuration;

using Unity;
using Unity.Lifetime;

namespace FenriVo.SmartClientMac.Logic.Configuration;

public static class UnityContainerExtensions
{
	/// <summary>
	/// This is an absolute system-wide folder, while the local folder sits under the current user's
	/// profile.
	/// </summary>
	private static readonly DirectoryInfo GlobalConfigurationFolder =
		new DirectoryInfo(@"/etc/smartclient");

	private static readonly DirectoryInfo LocalConfigurationFolder =
		new DirectoryInfo(Path.Combine(Environment.GetFolderPath(
			Environment.SpecialFolder.UserProfile), ".smartclient"));

	/// <summary>
	/// Any run mode other than the two smart client modes falls through to the IPP server
	/// registrations.
	/// </summary>
	public static IUnityContainer RegisterConfigurationData(this IUnityContainer container, RunMode runMode)
	{
		container.RegisterInstance<ISystemConfiguration>(new Internal.SystemConfiguration(
			GlobalConfigurationFolder, LocalConfigurationFolder));

		// Both smart client modes share one set of registrations; the IPP server mode gets the IPP
		// server set.
		if (runMode is RunMode.SmartClientForUniflowOnline or RunMode.SmartClientWithIppForUniflowOnline)
		{
			return container.RegisterConfigurationDataForSmartClient(runMode);
		}
		else
		{
			return container.RegisterConfigurationDataForIppServer();
		}
	}

	private static IUnityContainer RegisterConfigurationDataForSmartClient(this IUnityContainer container, RunMode runMode)
	{
		// With PerContainer, the first resolve creates the instance and later resolves in the same
		// container reuse it.
		container.RegisterType<IGlobalConfiguration, Internal.GlobalConfiguration>(TypeLifetime.PerContainer);
		container.RegisterType<IPeerConfiguration, Internal.PeerConfiguration>(TypeLifetime.PerContainer);
		container.RegisterType<ILocalPeerConfiguration, Internal.LocalPeerConfiguration>(TypeLifetime.PerContainer);
		container.RegisterType<IEmergencyModeConfiguration, Internal.EmergencyModeConfiguration>(TypeLifetime.PerContainer);
		// These five factories are transient, but each reads a property of the single
		// per-container ILocalPeerConfiguration. So IAuthorizationConfiguration, for example,
		// resolves to whatever Authorization object that one instance exposes at the time.
		container.RegisterFactory<IAuthorizationConfiguration>(c => c.Resolve<ILocalPeerConfiguration>().Authorization, FactoryLifetime.Transient);
		container.RegisterFactory<IAutoUpdateConfiguration>(c => c.Resolve<ILocalPeerConfiguration>().AutoUpdate, FactoryLifetime.Transient);
		container.RegisterFactory<IRegistrationConfiguration>(c => c.Resolve<ILocalPeerConfiguration>().Registration, FactoryLifetime.Transient);
		container.RegisterFactory<IDiagnosticsConfiguration>(c => c.Resolve<ILocalPeerConfiguration>().Diagnostics, FactoryLifetime.Transient);
		container.RegisterFactory<IPrinterMonitoringConfiguration>(c => c.Resolve<ILocalPeerConfiguration>().PrinterMonitoring, FactoryLifetime.Transient);
		// Only the mode without an IPP server swaps in its own universal output queue configuration.
		if (runMode == RunMode.SmartClientForUniflowOnline)
		{
			container.RegisterType<IUniversalOutputQueueIppConfiguration, Internal.ShellUniversalOutputQueueIppConfiguration>(TypeLifetime.PerContainer);
		}
		else
		{
			container.RegisterType<IUniversalOutputQueueIppConfiguration, Internal.UniversalOutputQueueIppConfiguration>(TypeLifetime.PerContainer);
		}

		return container;
	}

	private static IUnityContainer RegisterConfigurationDataForIppServer(this IUnityContainer container)
	{
		// Only global and web submission configurations are registered for the IPP server; none of
		// the peer, local peer or emergency registrations are made here.
		container.RegisterType<IGlobalConfiguration, Internal.GlobalConfiguration>(TypeLifetime.PerContainer);
		container.RegisterType<IWebSubmissionConfiguration, Internal.WebSubmissionConfiguration>(TypeLifetime.PerContainer);
		container.RegisterType<ILocalWebSubmissionConfiguration, Internal.LocalWebSubmissionConfiguration>(TypeLifetime.PerContainer);
		return container;
	}

	public static IUnityContainer RegisterConfigurationDataForSmartClientInstallation(this IUnityContainer container)
	{
		// DirectoryInfo(".") refers to the process's current directory, so local files during
		// installation are placed relative to wherever the installer runs.
		container.RegisterInstance<ISystemConfiguration>(new Internal.SystemConfiguration(
			GlobalConfigurationFolder, new DirectoryInfo(".")), InstanceLifetime.PerContainer);

		// Each resolve of IGlobalConfiguration or IGlobalConfigurationUpdater calls CreateNew
		// again rather than reusing an earlier result.
		container.RegisterFactory<IGlobalConfiguration>(c =>
			Internal.GlobalConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);
		container.RegisterFactory<IGlobalConfigurationUpdater>(c =>
			Internal.GlobalConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);

		// Peer configuration and its updater follow the same pattern, with one CreateNew call per
		// resolve.
		container.RegisterFactory<IPeerConfiguration>(c =>
			Internal.PeerConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);
		container.RegisterFactory<IPeerConfigurationUpdater>(c =>
			Internal.PeerConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);
		// Here the web submission updater is registered without a matching
		// IWebSubmissionConfiguration registration.
		container.RegisterFactory<IWebSubmissionConfigurationUpdater>(c =>
			Internal.WebSubmissionConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);

		return container;
	}

	public static IUnityContainer RegisterConfigurationDataForWebSubmissionClientInstallation(this IUnityContainer container)
	{
		// The same current-directory local folder is used as in the smart client installation.
		container.RegisterInstance<ISystemConfiguration>(new Internal.SystemConfiguration(
			GlobalConfigurationFolder, new DirectoryInfo(".")), InstanceLifetime.PerContainer);

		container.RegisterFactory<IGlobalConfiguration>(c =>
			Internal.GlobalConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);

		// Both peer registrations are transient factories, so each resolve calls CreateNew again.
		container.RegisterFactory<IPeerConfiguration>(c =>
			Internal.PeerConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);

		container.RegisterFactory<IPeerConfigurationUpdater>(c =>
			Internal.PeerConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);

		// This type registration comes after the factories and replaces the IGlobalConfiguration
		// factory, so the per-container type is the one resolved. The updaters are created anew, so
		// that they save what they are given.
		container.RegisterType<IGlobalConfiguration, Internal.GlobalConfiguration>(TypeLifetime.PerContainer);
		container.RegisterFactory<IGlobalConfigurationUpdater>(c =>
			Internal.GlobalConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);

		// The configuration is shared per container, while the updater is rebuilt through
		// CreateNew on each resolve.
		container.RegisterType<IWebSubmissionConfiguration, Internal.WebSubmissionConfiguration>(TypeLifetime.PerContainer);
		container.RegisterFactory<IWebSubmissionConfigurationUpdater>(c =>
			Internal.WebSubmissionConfiguration.CreateNew(c.Resolve<ISystemConfiguration>()), FactoryLifetime.Transient);

		return container;
	}

	/// <summary>
	/// Deciding the run mode needs only the system and global configuration.
	/// </summary>
	public static IUnityContainer RegisterConfigurationDataForRunModeDetermination(this IUnityContainer container)
	{
		container.RegisterInstance<ISystemConfiguration>(new Internal.SystemConfiguration(
			GlobalConfigurationFolder, LocalConfigurationFolder), InstanceLifetime.PerContainer);

		return container.RegisterType<IGlobalConfiguration, Internal.GlobalConfiguration>(TypeLifetime.PerContainer);
	}

	/// <summary>
	/// Unlike the other entry points, this one registers no ISystemConfiguration instance. It adds
	/// only the peer configurations and the registration view taken from the per-container local
	/// peer configuration.
	/// </summary>
	public static IUnityContainer RegisterConfigurationDataForStartOptionDetermination(this IUnityContainer container)
	{
		container.RegisterType<IPeerConfiguration, Internal.PeerConfiguration>(TypeLifetime.PerContainer);
		container.RegisterType<ILocalPeerConfiguration, Internal.LocalPeerConfiguration>(TypeLifetime.PerContainer);
		container.RegisterFactory<IRegistrationConfiguration>(c => c.Resolve<ILocalPeerConfiguration>().Registration, FactoryLifetime.Transient);
		return container;
	}
}
