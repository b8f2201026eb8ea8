/*
 * Turns the process arguments into run flags, an install-time configuration run, and notification
 * options. DetermineRunBehavior and EvaluateNotificationCommandlineArguments compare raw tokens
 * against the string constants at the bottom. ExecuteCommandLineApplication registers the same
 * constants as options on a McMaster CommandLineApplication, parses the arguments and hands the
 * parsed options to GlobalConfCreator. The result is a process exit code.
 */
using FenriVo.SmartClient.Shared.Logic.Configuration;

namespace FenriVo.SmartClientMac.Helpers;

using System;
using System.Linq;
using McMaster.Extensions.CommandLineUtils;
using FenriVo.SmartClientMac.Helpers;

public static class CommandLineOptions
{
    /// <summary>
    /// A run counts as global configuration creation when any token exactly equals a string in
    /// either array. It counts as auto-launched when a token equals --autolaunch. Matching is
    /// whole-token and case-sensitive, so '--runmode=X' and '--RUNMODE' match nothing. Example:
    /// ["-rm", "SmartClientForUniflowOnline"] gives (true, false). ["--installerid", "7"] alone
    /// gives (false, false), because installer options are in neither array.
    /// </summary>
    public static RunBehavior DetermineRunBehavior(string[] args)
    {
        return new RunBehavior(
            args.Any(arg => OptionStringsSmartClientGlobalConfCreator.Any(optionString => arg.Equals(optionString)) ||
                            OptionStringsWebSubmissionOnlyGlobalConfCreator.Any(optionString => arg.Equals(optionString))),
            args.Any(arg => arg.Equals(AutoLaunchString))
        );
    }

    /// <summary>
    /// Defines the install options, runs the parser and returns the exit code. It returns 0 after
    /// the configuration is created. It returns 1 for help, for a missing or invalid run mode, or
    /// for any exception. Only the run mode is read here; the other CommandOption objects go to
    /// CreateConfiguration as they are.
    /// </summary>
    public static int ExecuteCommandLineApplication(string[] args)
    {
        var application = new CommandLineApplication();

        // Each template joins the short and long constant with '|', so -iid and --installerid fill
        // the same CommandOption.
        var installerIdOption = application.Option(
            $"{InstallerIdShortString}|{InstallerIdString}",
            "The installer ID",
            CommandOptionType.SingleValue);

        var installerNameOption = application.Option(
            $"{InstallerNameShortString}|{InstallerNameString}",
            "The installer name",
            CommandOptionType.SingleValue);
            
        var packageVersionOption = application.Option(
            $"{PackageVersionShortString}|{PackageVersionString}",
            "The package version",
            CommandOptionType.SingleValue);
            
        var productVersionOption = application.Option(
            $"{ProductVersionShortString}|{ProductVersionString}",
            "The product version",
            CommandOptionType.SingleValue);
            
        var runModeOption = application.Option(
            $"{InstallRunModeShortString}|{InstallRunModeString}",
            "The run mode to install",
            CommandOptionType.SingleValue);
            
        var startOption = application.Option(
            $"{InstallStartOptionShortString}|{InstallStartOptionString}",
            "The start option to install",
            CommandOptionType.SingleValue);

        var fqdn = application.Option(
            $"{FqdnShortString}|{FqdnString}",
            "The FQDN of this machine if it cannot be looked up correctly",
            CommandOptionType.SingleValue);

        var restApiPort = application.Option(
            $"{RestPortShortString}|{RestPortString}",
            "The port for the HTTPS web service. Default: 8443",
            CommandOptionType.SingleValue);

        var uniFlowOnlineDomainName = application.Option(
            $"{UniflowShortString}|{UniflowString}",
            "Online service domain name",
            CommandOptionType.SingleValue);

        var credentialsRenewalPeriod = application.Option(
            $"{RenewalShortString}|{RenewalString}",
            "Renewal period for the client credentials in minutes. Default: 40320",
            CommandOptionType.SingleValue);
            
        var webSubmission = application.Option(
            $"{WebSubmissionShortString}|{WebSubmissionString}",
            "Internet Gateway/Web Submission URL",
            CommandOptionType.SingleValue);

        var webSubmissionUploadCps = application.Option(
            $"{WebSubmissionUploadCpsShortString}|{WebSubmissionUploadCpsString}",
            "Whether to use the CPS format when uploading via WebSubmission. Default: true",
            CommandOptionType.SingleValue);

        var webSubmissionUseHandshakeProtocol = application.Option(
            $"{WebSubmissionUseHandshakeProtocolShortString}|{WebSubmissionUseHandshakeProtocolString}",
            "Whether to use the handshake protocol when uploading via WebSubmission. Default: true",
            CommandOptionType.SingleValue);

        var ippPort = application.Option(
            $"{IppPortShortString}|{IppPortString}",
            "The port for the IPP service. Default: 8631",
            CommandOptionType.SingleValue);

        var silentUserRegistration = application.Option(
            $"{SilentUserRegistrationShortString}|{SilentUserRegistrationString}",
            "The value for silent user registration",
            CommandOptionType.SingleValue);
            
        var ignoreSystemLoginInformationOption = application.Option(
            $"{IgnoreSystemLoginInformationShortString}|{IgnoreSystemLoginInformationString}",
            "Whether to ignore the system login information on registration",
            CommandOptionType.SingleValue);
        var usePublicPrintModeOption = application.Option(
            $"{UsePublicPrintModeShortString}|{UsePublicPrintModeString}",
            "Whether to use public print mode.",
            CommandOptionType.SingleValue);
        // Both -h and --help map to application.OptionHelp, which the execute handler checks
        // first.
        application.HelpOption($"{HelpShortString}|{HelpString}");

        // Exceptions from parsing and from configuration creation both end in the catch below.
        try
        {
            application.OnExecute(() =>
            {
                // Help takes precedence and exits with 1, so no configuration is written even when
                // a run mode is also given.
                if (application.OptionHelp.HasValue())
                {
                    application.ShowHelp();

                    return 1;
                }

                // The run mode is the only required option. TryParse is case-sensitive here, so
                // 'SmartClientForUniflowOnline' parses and 'smartclientforuniflowonline' is
                // rejected. The message is flushed so it comes before the help text.
                if (!runModeOption.HasValue() || !Enum.TryParse(runModeOption.Value(), out RunMode runMode))
                {
                    application.Out.WriteLine($"When trying to install, you need to provide a valid install run mode: {RunMode.SmartClientForUniflowOnline}, {RunMode.IppServerForUniflowServer}, {RunMode.SmartClientWithIppForUniflowOnline}");
                    application.Out.WriteLine(string.Empty);
                    application.Out.Flush();
                    application.ShowHelp();

                    return 1;
                }

                // The creator is bound to the parsed run mode and disposed as soon as
                // CreateConfiguration returns. Options that were never given on the command line
                // are passed as well.
                using var globalConfCreator = new GlobalConfCreator(runMode);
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
                    webSubmissionUseHandshakeProtocol);

                return 0;
            });

            // Execute parses args and, on success, runs the handler above; the handler's return
            // value becomes the exit code.
            return application.Execute(args);
        }
        catch (Exception ex)
        {
            // The exception message goes to standard error and the help text to the application's
            // output.
            Console.Error.WriteLine(ex.Message);

            application.ShowHelp();

            return 1;
        }
    }

    /// <summary>
    /// True only when the exact token --show-update-completed-notification is present.
    /// </summary>
    public static NotificationCommandLineOptions EvaluateNotificationCommandlineArguments(string[] args)
    {
        return new NotificationCommandLineOptions(args.Contains(UpdateCompletedNotification));
    }


    /// <summary>
    /// Tokens that mark a SmartClient configuration run. Installer id and name, package and product
    /// version, start option, IPP port, Web Submission settings and the login and print mode
    /// switches are not listed here. Those options alone don't set IsGlobalConfCreator.
    /// </summary>
    private static readonly string[] OptionStringsSmartClientGlobalConfCreator =
    {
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
    /// Tokens that mark a Web Submission-only configuration run; run mode and help appear in both
    /// arrays.
    /// </summary>
    private static readonly string[] OptionStringsWebSubmissionOnlyGlobalConfCreator =
    {
        InstallRunModeString,
        InstallRunModeShortString,
        WebSubmissionString,
        WebSubmissionShortString,
        HelpString,
        HelpShortString
    };

    /// <summary>
    /// Checked only by DetermineRunBehavior; it is not registered on the CommandLineApplication.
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
            
    private const string UpdateCompletedNotification = "--show-update-completed-notification";
}
