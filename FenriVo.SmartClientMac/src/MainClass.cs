/*
 * Entry point that either runs a one-shot command-line tool or starts the full Cocoa application.
 * The arguments decide this first, and the configuration creator mode exits with the tool's exit
 * code before any logging starts. Otherwise it sets up logging, inter-process logging and
 * configuration encryption data, then reads the run mode from global configuration. The app then
 * either runs or exits with code 1 without showing any UI. The static properties are written here
 * once and read by the rest of the app.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClientMac.Helpers;
using FenriVo.SmartClientMac.Logic.Configuration;
using Unity;

namespace FenriVo.SmartClientMac;

public static class MainClass
{
    public const string SocketFolderName = "/private/tmp";
    public const string SharedFolderName = "/Users/Shared/.smartclient";
    
    public static RunMode RunMode
    { get; private set; }

    public static ILogging Logging { get; private set; }
    
    public static Logic.Configuration.Internal.ConfigurationFileEncryptionInformation
        ConfigurationFileEncryptionInformation { get; private set; }

    public static bool IsAutoLaunched
    {
        get;
        private set;
    }

    public static async Task Main(string[] args)
    {
        NSApplication.Init();

        var runBehavior = CommandLineOptions.DetermineRunBehavior(args);

        MainClass.IsAutoLaunched = runBehavior.IsAutoLaunched;

        if (runBehavior.IsGlobalConfCreator)
        {
            Environment.Exit(CommandLineOptions.ExecuteCommandLineApplication(args));
            return;
        }

        MainClass.Logging = LoggingConfigurator.StartLogging();

        var interProcessLogging = new InterProcessLogging(MainClass.Logging.Logger);
        
        try
        {
            MainClass.ConfigurationFileEncryptionInformation =
                Logic.Configuration.Internal.ConfigurationFileEncryptionInformation.TryGetOrCreate(MainClass.Logging.Logger);

            var (runMode, shouldStart) = DetermineRunModeAndStartBehavior(runBehavior.IsAutoLaunched);

            if (!shouldStart)
            {
                Environment.Exit(1);
                return;
            }
            
            MainClass.RunMode = runMode;

            // Runs the Cocoa event loop; the exit call after it only runs if that loop returns.
            NSApplication.Main(args);
            
            Environment.Exit(1);
        }
        finally
        {
            // Disposed before Logging because it was built on Logging's logger.
            await interProcessLogging.DisposeAsync();
            MainClass.Logging.Dispose();
        }
    }

    /// <summary>
    /// Only an auto-launched start can be suppressed; an interactive start always returns true. For
    /// the two run modes in the switch, Manual suppresses the start, Registration starts only if a
    /// peer id is stored, and any other option starts. Example: auto-launched,
    /// SmartClientWithIppForUniflowOnline, Registration and an empty PeerId give (that mode,
    /// false), so Main exits with code 1.
    /// </summary>
    private static (RunMode RunMode, bool ShouldStart) DetermineRunModeAndStartBehavior(bool isAutoLaunched)
    {
        var shouldStart = true;

        var unityContainer = new Unity.UnityContainer();
        unityContainer.RegisterConfigurationDataForRunModeDetermination();

        var globalConfiguration =
            unityContainer.Resolve<IGlobalConfiguration>();

        if (isAutoLaunched)
        {
            switch (globalConfiguration.RunMode)
            {
                case RunMode.SmartClientForUniflowOnline:
                case RunMode.SmartClientWithIppForUniflowOnline:

                    switch (globalConfiguration.StartOption)
                    {
                        case StartOption.Registration:

                            // Registration data is registered only on this path, since only this
                            // path resolves IRegistrationConfiguration.
                            unityContainer.RegisterConfigurationDataForStartOptionDetermination();
                            var registrationConfiguration =
                                unityContainer.Resolve<IRegistrationConfiguration>();

                            // We do not want to enable the printer after autologon failed, this is only done by the LogonController on interactive logon in this case
                            shouldStart = !registrationConfiguration.PeerId.Equals(Guid.Empty);
                            break;

                        case StartOption.Manual:

                            shouldStart = false;
                            break;

                        default:
                            shouldStart = true;
                            break;
                    }
                    break;
            }
        }

        return (globalConfiguration.RunMode, shouldStart);
    }
}
