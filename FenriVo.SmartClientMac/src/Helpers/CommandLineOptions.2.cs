/*
 * Reads the process arguments in three separate ways. DetermineRunBehavior scans the raw strings
 * to decide whether this is a configuration-creator run and whether it was auto-launched.
 * ExecuteCommandLineApplication parses the creator options with McMaster CommandLineUtils and
 * hands them to GlobalConfCreator. EvaluateNotificationCommandlineArguments checks for one
 * notification flag. The first and last compare whole arguments with the constants using ordinal,
 * case-sensitive equality, so they need no parser. The parser path returns a process exit code: 0
 * after the configuration is created, and 1 for help, an invalid run mode or any exception.
 */
using System;
using System.Linq;
using McMaster.Extensions.CommandLineUtils;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using RunMode = FenriVo.SmartClient.Shared.Logic.Configuration.RunMode;

namespace FenriVo.SmartClientMac.Helpers;

public static class CommandLineOptions
{
    /// <summary>
    /// Read only by DetermineRunBehavior; it is not registered as an option of the parser in
    /// ExecuteCommandLineApplication.
    /// </summary>
    private const string AutoLaunchString = "--autolaunch";
    private const string InstallerIdString = "--installerid";
    private const string InstallerIdShortString = "-iid";
    private const string InstallerNameString = "--installername";
    private const string InstallerNameShortString = "-inm";
    private const string PackageVersionString = "--packageversion";
    private const string PackageVersionShortString = "-pav";
    private const string ProductVersionString = "--productversion";
    private const string ProductVersionShortString = "-prv";
    private const string InstallRunModeString = "--runmode";
    private const string InstallRunModeShortString = "-rm";
    private const string InstallStartOptionString = "--startoption";
    private const string InstallStartOptionShortString = "-so";
    private const string FqdnString = "--fqdn";
    private const string FqdnShortString = "-f";
    private const string RestPortString = "--restport";
    private const string RestPortShortString = "-rp";
    private const string UniflowString = "--uniflow";
    private const string UniflowShortString = "-u";
    private const string RenewalString = "--renewal";
    private const string RenewalShortString = "-r";
    private const string WebSubmissionString = "--websubmission";
    private const string WebSubmissionShortString = "-w";
    private const string WebSubmissionUploadCpsString = "--websubmissionuploadcps";
    private const string WebSubmissionUploadCpsShortString = "-wcps";
    private const string WebSubmissionUseHandshakeProtocolString = "--websubmissionusehandshakeprotocol";
    private const string WebSubmissionUseHandshakeProtocolShortString = "-whs";
    private const string IppPortString = "--ippport";
    private const string IppPortShortString = "-ip";
    private const string SilentUserRegistrationString = "--silentuserregistration";
    private const string SilentUserRegistrationShortString = "-sur";
    private const string HelpString = "--help";
    private const string HelpShortString = "-h";
    private const string IgnoreSystemLoginInformationShortString = "-isli";
    private const string IgnoreSystemLoginInformationString = "--ignore-system-login-information";
    
    private const string UsePublicPrintModeShortString = "-uppm";
    private const string UsePublicPrintModeString = "--use-public-print-mode";

    /// <summary>
    /// Read only by EvaluateNotificationCommandlineArguments and, like the auto-launch flag, not
    /// registered with the parser.
    /// </summary>
    private const string UpdateCompletedNotification = "--show-update-completed-notification";
    
    /// <summary>
    /// Any argument equal to one of these strings marks the run as a configuration-creator run.
    /// Installer, start option, IPP port, sign-in and print mode strings are absent, so passing
    /// only those does not mark it.
    /// </summary>
    private static readonly string[] OptionStringsSmartClientGlobalConfCreator = new[] {
        InstallRunModeString, 
        InstallRunModeShortString,
        FqdnString, 
        FqdnShortString,
        RestPortString,
        RestPortShortString,
        UniflowString,
        UniflowShortString,
        RenewalString,
        RenewalShortString,
        SilentUserRegistrationString,
        SilentUserRegistrationShortString,
        HelpString,
        HelpShortString
    };

    /// <summary>
    /// Shares run mode and help with the list above; DetermineRunBehavior treats both lists alike,
    /// so only the web submission strings widen detection.
    /// </summary>
    private static readonly string[] OptionStringsWebSubmissionOnlyGlobalConfCreator = new[] {
        InstallRunModeString, 
        InstallRunModeShortString,
        WebSubmissionString,
        WebSubmissionShortString,
        HelpString,
        HelpShortString
    };

    /// <summary>
    /// Each flag is an Any over all arguments. Example: ["-rm", "SmartClient", "--autolaunch"]
    /// gives IsGlobalConfCreator true, because "-rm" is listed, and IsAutoLaunched true; an empty
    /// array gives false for both. The value "SmartClient" is not checked here.
    /// </summary>
    public static RunBehavior DetermineRunBehavior(string[] args)
    {
        return new RunBehavior(
            args.Any(arg => OptionStringsSmartClientGlobalConfCreator.Any(optionString => arg.Equals(optionString)) || OptionStringsWebSubmissionOnlyGlobalConfCreator.Any(optionString => arg.Equals(optionString))),
            args.Any(arg => arg.Equals(AutoLaunchString)));
    }

    /// <summary>
    /// Every option is declared as "short|long" taking a single value. The option objects
    /// themselves, not parsed values, are passed on, so any conversion or defaulting happens in
    /// GlobalConfCreator.
    /// </summary>
    public static int ExecuteCommandLineApplication(string[] args)
    {
        var app = new CommandLineApplication();

        var installerIdOption =
            app.Option(
                $"{InstallerIdShortString}|{InstallerIdString}",
                "The installer ID",
                CommandOptionType.SingleValue);
        var installerNameOption =
            app.Option(
                $"{InstallerNameShortString}|{InstallerNameString}",
                "The installer name",
                CommandOptionType.SingleValue);
        var packageVersionOption =
            app.Option(
                $"{PackageVersionShortString}|{PackageVersionString}",
                "The package version",
                CommandOptionType.SingleValue);
        var productVersionOption =
            app.Option(
                $"{ProductVersionShortString}|{ProductVersionString}",
                "The product version",
                CommandOptionType.SingleValue);

        var runModeOption = app.Option($"{InstallRunModeShortString}|{InstallRunModeString}",
            "The run mode to install",
            CommandOptionType.SingleValue);

        var startOption =
            app.Option($"{InstallStartOptionShortString}|{InstallStartOptionString}",
                "The start option to install",
                CommandOptionType.SingleValue);

        var fqdn = app.Option($"{FqdnShortString}|{FqdnString}",
            "The FQDN of this machine if it cannot be looked up correctly",
            CommandOptionType.SingleValue);

        // The defaults named in this and later descriptions appear only in the help text; nothing
        // in this method applies them.
        var restApiPort = app.Option($"{RestPortShortString}|{RestPortString}",
            "The port for the HTTPS web service. Default: 8443",
            CommandOptionType.SingleValue);

        var uniFlowOnlineDomainName = app.Option($"{UniflowShortString}|{UniflowString}",
            $"Online service domain name",
            CommandOptionType.SingleValue);

        var credentialsRenewalPeriod = app.Option($"{RenewalShortString}|{RenewalString}",
            "Renewal period for the client credentials in minutes. Default: 40320",
            CommandOptionType.SingleValue);

        var webSubmission = app.Option($"{WebSubmissionShortString}|{WebSubmissionString}",
            $"Internet Gateway/Web Submission URL",
            CommandOptionType.SingleValue);

        var webSubmissionUploadCps = app.Option($"{WebSubmissionUploadCpsShortString}|{WebSubmissionUploadCpsString}",
            "Whether to use the CPS format when uploading via WebSubmission. Default: true",
            CommandOptionType.SingleValue);

        var webSubmissionUseHandshakeProtocol = app.Option($"{WebSubmissionUseHandshakeProtocolShortString}|{WebSubmissionUseHandshakeProtocolString}",
            "Whether to use the handshake protocol when uploading via WebSubmission. Default: true",
            CommandOptionType.SingleValue);

        var ippPort = app.Option($"{IppPortShortString}|{IppPortString}",
            "The port for the IPP service. Default: 8631",
            CommandOptionType.SingleValue);


        var silentUserRegistration = app.Option($"{SilentUserRegistrationShortString}|{SilentUserRegistrationString}",
            "The value for silent user registration",
            CommandOptionType.SingleValue);

        var ignoreSystemLoginInformationOption = app.Option($"{IgnoreSystemLoginInformationShortString}|{IgnoreSystemLoginInformationString}",
            "Whether to ignore the system login information on registration",
            CommandOptionType.SingleValue);

        var usePublicPrintModeOption = app.Option($"{UsePublicPrintModeShortString}|{UsePublicPrintModeString}",
            "Whether to use public print mode.",
            CommandOptionType.SingleValue);
        
        // Registers -h and --help; app.OptionHelp, checked inside the handler, refers to this
        // option.
        app.HelpOption(HelpShortString + "|" + HelpString);

        try
        {
            // The handler is only registered here; it runs when app.Execute below parses the
            // arguments.
            app.OnExecute(() =>
            {
                if (app.OptionHelp.HasValue())
                {
                    app.ShowHelp();
                    return 1;
                }

                // A missing option and an unparsable value take the same path. Enum.TryParse here
                // is case-sensitive, so "SmartClientAndWebSubmission" is accepted and
                // "smartclient" is rejected.
                if (!runModeOption.HasValue() || !Enum.TryParse(runModeOption.Value(), out RunMode runMode))
                {
                    // The message is written and flushed before ShowHelp so that it appears above
                    // the help text.
                    app.Out.WriteLine($"When trying to install, you need to provide a valid install run mode: {RunMode.SmartClient}, {RunMode.SmartClientAndWebSubmission}, {RunMode.WebSubmissionOnly}");
                    app.Out.WriteLine(string.Empty);
                    app.Out.Flush();
                    app.ShowHelp();
                    return 1;
                }

                // The creator is disposed as soon as CreateConfiguration returns or throws; an
                // exception from it reaches the catch below.
                using (var globalConfCreator = new GlobalConfCreator(runMode))
                {
                    globalConfCreator.CreateConfiguration(
                        startOption, 
                        fqdn,
                        restApiPort,
                        ippPort,
                        uniFlowOnlineDomainName,
                        credentialsRenewalPeriod,
                        silentUserRegistration,
                        installerIdOption,
                        installerNameOption,
                        productVersionOption,
                        packageVersionOption, 
                        ignoreSystemLoginInformationOption,
                        usePublicPrintModeOption,
                        webSubmission,
                        webSubmissionUploadCps,
                        webSubmissionUseHandshakeProtocol
                    );
                }

                return 0;
            });
            
            // The handler's return value becomes the result of Execute and so the exit code.
            return app.Execute(args);
        }
        catch (Exception e)
        {
            // Parsing errors, such as an unknown option or a missing value, end here, as do
            // failures while creating the configuration. Only the message goes to standard error,
            // followed by help, with exit code 1.
            Console.Error.WriteLine(e.Message);
            app.ShowHelp();
            return 1;
        }
    }
    
    /// <summary>
    /// Contains matches whole elements, so the flag counts only as a separate argument with exactly
    /// this spelling.
    /// </summary>
    public static NotificationCommandLineOptions EvaluateNotificationCommandlineArguments(string[] args)
    {
        return new NotificationCommandLineOptions(
            args.Contains(UpdateCompletedNotification));
    }

}

/// <summary>
/// Result of DetermineRunBehavior; both flags are fixed at construction.
/// </summary>
public class RunBehavior
{
    public RunBehavior(bool isGlobalConfCreator, bool isAutoLaunched)
    {
        IsGlobalConfCreator = isGlobalConfCreator;
        IsAutoLaunched = isAutoLaunched;
    }

    public bool IsGlobalConfCreator { get; }
    public bool IsAutoLaunched { get; }
}
