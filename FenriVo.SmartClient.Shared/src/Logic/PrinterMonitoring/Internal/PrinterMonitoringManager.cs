/*
 * Decides which local printers are monitored, and in which mode, and applies that choice to the
 * printers. On start it seeds a map of printer clones to rule types from the persisted secure and
 * accounting-only name lists and applies it. It then runs a task runner that fetches rules from
 * the server and re-matches all local printers against them. Each evaluation replaces the map,
 * sets the monitored flag on every printer, raises MonitoringChanged where the flag changed and
 * writes the resulting names back to configuration.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;

using Infrastructure.System;

using Http;
using Http.ApiModel;
using NLog;
using Peer;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Utility.System;
using Configuration;

internal sealed class PrinterMonitoringManager : IPrinterMonitoringManager
{
    #region Construction

    public PrinterMonitoringManager(IUniflowOnlineAuthenticatedServer uniflowOnlineServer, IPeerRegistrationService peerRegistrationService,
        IPrinterMonitoringConfiguration printerMonitoringConfiguration, IPrintSystem printSystem, IFlagProvider flagProvider, ILogger logger)
    {
        uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
        peerRegistrationService.ThrowIfNull(nameof(peerRegistrationService));
        printerMonitoringConfiguration.ThrowIfNull(nameof(printerMonitoringConfiguration));
        printSystem.ThrowIfNull(nameof(printSystem));
        flagProvider.ThrowIfNull(nameof(flagProvider));
        logger.ThrowIfNull(nameof(logger));

        this.uniflowOnlineServer = uniflowOnlineServer;
        this.peerRegistrationService = peerRegistrationService;
        this.printerMonitoringConfiguration = printerMonitoringConfiguration;
        this.printSystem = printSystem;
        this.flagProvider = flagProvider;
        this.logger = logger;
    }

    #endregion Construction

    #region IPrinterMonitoringManager Implementation

    public event Logic.Events.EventHandler<IPrinterMonitoringManager, Logic.Events.PrinterMonitoringChangeEventArgs>? MonitoringChanged;

    public async Task StartPrinterMonitoringAsync(CancellationToken cancellationToken)
    {
        InitMonitoring();

        logger.Debug("Starting printer monitoring...");

        // The interval is Timeout.InfiniteTimeSpan; the handler below interrupts the runner
        // whenever peer registration completes, so acquisition can run again without waiting on
        // it.
        var taskRunner = new PeriodicalTaskRunner(System.Threading.Timeout.InfiniteTimeSpan, AcquirePrinterMonitoringInformationAsync, logger);

        void handler(IPeerRegistrationService sender, EventArgs args) => taskRunner.Interrupt();
        peerRegistrationService.RegistrationCompleted += handler;

        await taskRunner.StartAsync(cancellationToken);

        peerRegistrationService.RegistrationCompleted -= handler;

        logger.Debug("Printer monitoring stopped successfully.");
    }

    public PrinterMonitoringKind GetMonitoringKind(IPrinter printer)
    {
        // Keys are clones, so a hit depends on how IPrinter implements equality and hashing rather
        // than on instance identity; rule types other than the two handled fall through to
        // NoMonitoring.
        if (monitoredPrinters.TryGetValue(printer, out var ruleType))
        {
            switch (ruleType)
            {
            case PrinterMonitoringRuleType.SecurePrint:
                return PrinterMonitoringKind.SecurePrint;

            case PrinterMonitoringRuleType.AccountingOnly:
                return PrinterMonitoringKind.AccountingOnly;
            }
        }

        return PrinterMonitoringKind.NoMonitoring;
    }

    #endregion IPrinterMonitoringManager Implementation

    #region Match Helpers

    private static PrinterMonitoringRuleType? Match(IPrinter printer, IEnumerable<PrinterMonitoringRule> rules)
    {
        // Rules are tried in their given order and the first one that accepts the printer decides
        // its type; if none does, the result is null and the printer is left out of the map.
        var rule = rules.FirstOrDefault(r =>
        {
            var include = CreateExpression(r.IncludeSpoolerNames);
            var exclude = CreateExpression(r.ExcludeSpoolerNames);

            // An empty include list accepts every printer and an empty exclude list rejects none;
            // the name or the description can satisfy a pattern, and exclusion wins over
            // inclusion.
            var nameMatchesInclude = include == null || include.IsMatch(printer.Name) || include.IsMatch(printer.Description);
            var nameMatchesExclude = exclude != null && (exclude.IsMatch(printer.Name) || exclude.IsMatch(printer.Description));

            return nameMatchesInclude && !nameMatchesExclude;
        });

        return rule?.RuleType;
    }

    private static Regex? CreateExpression(string? patterns)
    {
        // Null or whitespace-only input yields null, which Match reads as no restriction.
        if (string.IsNullOrWhiteSpace(patterns))
        {
            return null;
        }

        // There is one pattern per line; splitting on CR and LF separately leaves empty entries
        // inside CRLF pairs, and the length filter drops them.
        var trimmedPatterns = patterns.Split('\r', '\n').Select(p => p.Trim()).Where(p => p.Length > 0);
        // A line wrapped in braces is used as a raw regular expression with the braces stripped,
        // and any other line is escaped and matched literally; for example, the lines Lab* and
        // {^HR-[0-9]+$} become Lab\* and ^HR-[0-9]+$.
        var convertedPatterns = trimmedPatterns.Select(p => p.StartsWith("{", StringComparison.Ordinal) && p.EndsWith("}", StringComparison.Ordinal)
            ? p.Substring(1, p.Length - 2)
            : Regex.Escape(p));

        // The alternatives are joined without anchors and with default options, so matching is
        // case-sensitive and a literal matches anywhere in the text: Lab also matches Collab
        // Printer.
        return new Regex(string.Join("|", convertedPatterns));
    }

    #endregion Match Helpers

    #region Private Methods

    private void InitMonitoring()
    {
        // The printers obtained here belong to the collection disposed at the end of this block,
        // so the map stores clones.
        using (var printers = printSystem.GetPrinters())
        {
            foreach (var printer in printers)
            {
                // A name in both persisted lists is treated as secure print only; if the
                // secure-queue flag is off, that printer is skipped instead of falling back to
                // accounting-only.
                if (printerMonitoringConfiguration.SecureInputPrinterNames?.Contains(printer.Name) == true)
                {
                    if (flagProvider.EnableMonitorSecurePrintQueues)
                    {
                        monitoredPrinters.Add(printer.Clone(), PrinterMonitoringRuleType.SecurePrint);
                    }
                }
                else if (printerMonitoringConfiguration.AccountingOnlyPrinterNames?.Contains(printer.Name) == true)
                {
                    monitoredPrinters.Add(printer.Clone(), PrinterMonitoringRuleType.AccountingOnly);
                }
            }
        }

        ApplyMonitoring();
    }

    private void ApplyMonitoring()
    {
        using (var printers = printSystem.GetPrinters())
        {
            foreach (var printer in printers)
            {
                // Each current printer gets a flag. It is on only when the printer is in the map,
                // and for secure-print entries only while the secure-queue flag is set, so such
                // entries can stay in the map and in configuration while their printer is switched
                // off.
                var enabled = monitoredPrinters.ContainsKey(printer) && (monitoredPrinters[printer] != PrinterMonitoringRuleType.SecurePrint || flagProvider.EnableMonitorSecurePrintQueues);

                logger.Debug($"Trying to update printer monitoring for '{printer.DescriptiveName}'...");

                try
                {
                    // The previous state is captured before the setter runs, so the event fires
                    // only on an actual change; if the setter throws, no event is raised.
                    var changed = printer.IsMonitored != enabled;

                    printer.IsMonitored = enabled;

                    if (enabled)
                    {
                        logger.Info($"Printer monitoring for '{printer.DescriptiveName}' is now enabled ({monitoredPrinters[printer]}).");
                        if (changed) MonitoringChanged?.Invoke(this, new Logic.Events.PrinterMonitoringChangeEventArgs(printer, Logic.Events.PrinterMonitoringChange.MonitoringStarted));
                    }
                    else
                    {
                        logger.Info($"Printer monitoring for '{printer.DescriptiveName}' is now disabled.");
                        if (changed) MonitoringChanged?.Invoke(this, new Logic.Events.PrinterMonitoringChangeEventArgs(printer, Logic.Events.PrinterMonitoringChange.MonitoringStopped));
                    }
                }
                catch (Exception e)
                {
                    // A failure whose message starts with this prefix is logged as a refusal at
                    // info level instead of as an error; either way, the loop moves on to the next
                    // printer.
                    if (e.Message.StartsWith("Refused to attempt monitoring", StringComparison.InvariantCulture))
                    {
                        logger.Info($"Refused to update printer monitoring for '{printer.DescriptiveName}'. Reason: {e.Message}");
                    }
                    else
                    {
                        logger.Error(e, $"Failed to update printer monitoring for '{printer.DescriptiveName}'.");
                        logger.Debug($"Details: {e}");
                    }
                }
            }
        }

        // The names are persisted after the loop, whatever each printer's outcome.
        UpdateConfiguration();
    }

    private void UpdateConfiguration()
    {
        printerMonitoringConfiguration.Update(
            monitoredPrinters
                .Where(m => m.Value.Equals(PrinterMonitoringRuleType.SecurePrint))
                .Select(m => m.Key.Name)
                .ToImmutableList(),
            monitoredPrinters
                .Where(m => m.Value.Equals(PrinterMonitoringRuleType.AccountingOnly))
                .Select(m => m.Key.Name)
                .ToImmutableList());
    }

    private async Task<PeriodicalTaskRunner.Continuation> AcquirePrinterMonitoringInformationAsync(CancellationToken cancellationToken)
    {
        try
        {
            logger.Debug("Starting acquisition of printer monitoring configuration...");

            var configurationResponse = await uniflowOnlineServer.SendPrinterMonitoringConfigurationRequestAsync(cancellationToken);

            logger.Info($"Successfully acquired printer monitoring configuration.");

            EvaluatePrinterMonitoringResponse(configurationResponse);
        }
        catch (OperationCanceledException)
        {
            logger.Debug("Canceled acquisition of printer monitoring configuration.");
        }
        catch (Exception e)
        {
            logger.Fatal($"Acquisition of printer monitoring configuration terminated abnormally: {e.Message}");
            logger.Debug($"Details: {e}");
        }

        // Each path, including failure and cancellation, asks the runner to continue; a failed
        // acquisition leaves the previous map and printer states as they were.
        return PeriodicalTaskRunner.Continuation.Continue;
    }

    private void EvaluatePrinterMonitoringResponse(PrinterMonitoringConfigurationResponse response)
    {
        // The && operator binds tighter than ||, so a rule is kept only when the response enables
        // its own type. For example, with only accounting enabled, a printer matched solely by a
        // secure-print rule drops out of the map and is switched off by ApplyMonitoring.
        var rules = response.PrinterMonitoringRules.Where(r => response.EnableSecurePrint && r.RuleType.Equals(PrinterMonitoringRuleType.SecurePrint)
            || response.EnableAccountingOnly && r.RuleType.Equals(PrinterMonitoringRuleType.AccountingOnly)).ToList();

        using (var printers = printSystem.GetPrinters())
        {
            // Matching runs on the collection's own printers, and the clones are taken before the
            // collection is disposed; the new map replaces the old one as a whole.
            monitoredPrinters = printers
                .Select(p => Tuple.Create(p, Match(p, rules)))
                .Where(t => t.Item2 != null)
                .ToDictionary(t => t.Item1.Clone(), t => t.Item2!.Value);
        }

        ApplyMonitoring();
    }

    #endregion Private Methods

    #region Private Members

    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
    private readonly IPeerRegistrationService peerRegistrationService;
    private readonly IPrinterMonitoringConfiguration printerMonitoringConfiguration;
    private readonly IPrintSystem printSystem;
    private readonly IFlagProvider flagProvider;
    private readonly ILogger logger;

    private Dictionary<IPrinter, PrinterMonitoringRuleType> monitoredPrinters = new();

    #endregion Private Members
}
