/*
 * Decides when the client goes offline (emergency mode), based on a status endpoint and on manual
 * requests, and raises EmergencyModeChanged whenever the offline state or end date changes.
 * StartEmergencyModeStatusRetrievalAsync works in two phases: a runner at RetryInterval asks the
 * authenticated server until it returns the status URL and poll interval, then a second runner
 * polls that URL at the given interval. While emergency mode is active and its end date lies
 * ahead, both callbacks skip their work; a cancellation source with a matching timeout wakes the
 * runner once the end date passes. Entering, prolonging and leaving emergency mode all happen
 * under one lock.
 */
namespace FenriVo.SmartClient.Shared.Logic.EmergencyMode.Internal;

using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.System;
using FenriVo.SmartClient.Shared.Infrastructure.Time;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.System;

internal sealed class EmergencyModeService : ManagedResource, IEmergencyModeService
{
    /// <summary>
    /// Length of an offline period started by EnableTemporaryEmergencyMode.
    /// </summary>
    private static readonly TimeSpan ManualEmergencyModeDuration = TimeSpan.FromMinutes(15);
    /// <summary>
    /// Gap between attempts to fetch the status URL, and also the offline period set when such an
    /// attempt fails after interrupting emergency mode.
    /// </summary>
    private static readonly TimeSpan RetryInterval = TimeSpan.FromMinutes(15);

    private readonly IUniflowOnlineConnectionService uniflowOnlineConnectionService;
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineAuthenticatedServer;
    private readonly IEmergencyModeStatusServer emergencyModeStatusServer;
    private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
    private readonly IEmergencyModeConfiguration emergencyModeConfiguration;
    private readonly ITimeProvider timeProvider;
    private readonly ILogger logger;
    private readonly object emergencyModeLock = new object();

    /// <summary>
    /// Non-null while a temporary offline period runs; its timeout calls InterruptIfTimeElapsed at
    /// the end date.
    /// </summary>
    private CancellationTokenSource? temporaryEmergencyMode;
    private EmergencyModeEndDate? emergencyModeEndDate;
    /// <summary>
    /// Set by the first phase and read without a null check by the second; it supplies status URL,
    /// header and poll interval.
    /// </summary>
    private EmergencyModeStatusUriResponse? emergencyModeStatusUriResponse;
    /// <summary>
    /// The runner currently in use, kept so the timeout callback can interrupt it; null between
    /// phases.
    /// </summary>
    private PeriodicalTaskRunner? emergencyModeRunner;

    public EmergencyModeService(
        IUniflowOnlineConnectionService uniflowOnlineConnectionService,
        IUniflowOnlineAuthenticatedServer uniflowOnlineAuthenticatedServer,
        IEmergencyModeStatusServer emergencyModeStatusServer,
        IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration,
        IEmergencyModeConfiguration emergencyModeConfiguration,
        ITimeProvider timeProvider,
        ILogger logger)
    {
        ObjectExtensions.ThrowIfNull(uniflowOnlineConnectionService);
        ObjectExtensions.ThrowIfNull(uniflowOnlineAuthenticatedServer);
        ObjectExtensions.ThrowIfNull(emergencyModeStatusServer);
        ObjectExtensions.ThrowIfNull(universalOutputQueueIppConfiguration);
        ObjectExtensions.ThrowIfNull(emergencyModeConfiguration);
        ObjectExtensions.ThrowIfNull(timeProvider);
        ObjectExtensions.ThrowIfNull(logger);

        this.uniflowOnlineConnectionService = uniflowOnlineConnectionService;
        this.uniflowOnlineAuthenticatedServer = uniflowOnlineAuthenticatedServer;
        this.emergencyModeStatusServer = emergencyModeStatusServer;
        this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration;
        this.emergencyModeConfiguration = emergencyModeConfiguration;
        this.timeProvider = timeProvider;
        this.logger = logger;
    }

    public event Events.EventHandler<IEmergencyModeService, EventArgs> EmergencyModeChanged;

    public bool IsEmergencyMode { get; private set; }

    /// <summary>
    /// Reports no end date while emergency mode is off.
    /// </summary>
    public EmergencyModeEndDate? EmergencyModeEndDate => this.IsEmergencyMode ? this.emergencyModeEndDate : null;

    public async Task StartEmergencyModeStatusRetrievalAsync(CancellationToken cancellationToken)
    {
        try
        {
            this.emergencyModeRunner = new PeriodicalTaskRunner(RetryInterval, this.RequestEmergencyModeUriAsync, this.logger);
            await this.emergencyModeRunner.StartAsync(cancellationToken);
            this.emergencyModeRunner = null;

            // If the first runner ended through cancellation, this throws before the response is
            // dereferenced, since it may still be null.
            cancellationToken.ThrowIfCancellationRequested();

            this.logger.Debug($"Emergency mode URI successfully set, now requesting every {this.emergencyModeStatusUriResponse!.IntervalInMinutes} minutes.");
            this.emergencyModeRunner = new PeriodicalTaskRunner(TimeSpan.FromMinutes(this.emergencyModeStatusUriResponse.IntervalInMinutes), this.RequestEmergencyModeStatusAsync, this.logger);
            await this.emergencyModeRunner.StartAsync(cancellationToken);
            this.emergencyModeRunner = null;

            this.logger.Debug("Finished emergency mode request loop.");
        }
        catch (OperationCanceledException)
        { }
    }

    public void EnableTemporaryEmergencyMode()
    {
        // Only one temporary period may be started manually at a time; a period started by a
        // status response counts as well.
        if (this.temporaryEmergencyMode is not null)
        {
            throw new InvalidOperationException("Temporary Emergency Mode is already enabled.");
        }

        this.EnableTemporaryEmergencyModeInternal(ManualEmergencyModeDuration);
    }

    protected override void DisposeManaged()
    {
        // Only the timeout source is released; the runners are not touched here.
        this.temporaryEmergencyMode?.Dispose();
    }

    private async Task<PeriodicalTaskRunner.Continuation> RequestEmergencyModeUriAsync(CancellationToken cancellationToken)
    {
        // While an offline period is still ahead, the attempt is skipped until the next interval.
        if (this.IsEmergencyMode && this.emergencyModeEndDate!.Value > this.timeProvider.Now)
        {
            // Wait for EmergencyMode to deactivate.
            return PeriodicalTaskRunner.Continuation.Continue;
        }

        var isInterruptingEmergencyMode = this.IsEmergencyMode;
        try
        {
            // Once the end date has passed, emergency mode is switched off first so the connection
            // service is enabled again for this request.
            if (isInterruptingEmergencyMode)
            {
                this.logger.Debug("Disabling emergency mode to request emergency mode URI.");
                this.DisableTemporaryEmergencyModeInternal();
            }

            this.logger.Debug($"Requesting emergency mode URI and interval...");
            this.emergencyModeStatusUriResponse = await this.uniflowOnlineAuthenticatedServer.SendEmergencyModeStatusSettingsRequestAsync(cancellationToken);
            // Stop ends the first phase; the second phase then uses this response.
            return PeriodicalTaskRunner.Continuation.Stop;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            this.logger.Error(ex, $"Failed to request emergency mode URI: {ex.Message}.");
            // If the request fails after the mode was interrupted, the client goes offline again
            // for one retry interval, which lasts until the next attempt.
            if (isInterruptingEmergencyMode)
            {
                this.EnableTemporaryEmergencyModeInternal(RetryInterval);
            }

            return PeriodicalTaskRunner.Continuation.Continue;
        }
    }

    private async Task<PeriodicalTaskRunner.Continuation> RequestEmergencyModeStatusAsync(CancellationToken cancellationToken)
    {
        // Same skip as in the first phase: no status request while an offline period is still
        // ahead.
        if (this.IsEmergencyMode && this.emergencyModeEndDate!.Value > this.timeProvider.Now)
        {
            return PeriodicalTaskRunner.Continuation.Continue;
        }

        try
        {
            var emergencyModeStatusResponse = await this.emergencyModeStatusServer.SendEmergencyModeStatusRequestAsync(this.emergencyModeStatusUriResponse!.StatusUrl, this.emergencyModeStatusUriResponse.AuthorizationHeader, cancellationToken);
            
            var minutesRemaining = this.EvaluateEmergencyModeStatusRemainingMinutes(emergencyModeStatusResponse);

            // Checked again after the await, since a manual or timer-driven change can happen
            // while the request is in flight; a period started meanwhile wins over this response.
            if (this.IsEmergencyMode && this.emergencyModeEndDate!.Value > this.timeProvider.Now)
            {
                return PeriodicalTaskRunner.Continuation.Continue;
            }

            // Example: a response giving 30 minutes while no period runs starts one ending 30
            // minutes from now; with an expired period still present, that period is prolonged to
            // the same point; a value of 0 ends a running period.
            switch (minutesRemaining)
            {
                case 0 when this.temporaryEmergencyMode is null:
                    this.logger.Trace("Emergency mode is disabled, SmartClient stays online.");
                    break;
                case 0 when this.temporaryEmergencyMode is not null:
                    // The emergency mode was disabled indeed -> set to false.
                    this.DisableTemporaryEmergencyModeInternal();
                    break;
                case > 0 when this.temporaryEmergencyMode is null:
                    this.EnableTemporaryEmergencyModeInternal(TimeSpan.FromMinutes(minutesRemaining));
                    break;
                case > 0 when this.temporaryEmergencyMode is not null:
                    this.ProlongTemporaryEmergencyModeInternal(TimeSpan.FromMinutes(minutesRemaining));
                    break;
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            this.logger.Error(ex, $"Error getting emergency mode status: {ex.Message}");
            // On a failed request an expired period is extended by one poll interval, so the
            // client stays offline instead of coming back online without a status.
            if (this.IsEmergencyMode && this.emergencyModeEndDate!.Value < this.timeProvider.Now)
            {
                this.ProlongTemporaryEmergencyModeInternal(TimeSpan.FromMinutes(this.emergencyModeStatusUriResponse!.IntervalInMinutes));
            }
        }

        return PeriodicalTaskRunner.Continuation.Continue;
    }

    /// <summary>
    /// Sets end date and flag, takes the connection offline, arms a timeout of the same length and
    /// raises the event; handlers run on this thread while the lock is held.
    /// </summary>
    private void EnableTemporaryEmergencyModeInternal(TimeSpan emergencyModeDuration)
    {
        lock(this.emergencyModeLock)
        {
            this.emergencyModeEndDate = new EmergencyModeEndDate(this.timeProvider.Now + emergencyModeDuration);
            this.IsEmergencyMode = true;
            this.uniflowOnlineConnectionService.Disable();
            this.logger.Warn($"SmartClient is in offline mode until {this.emergencyModeEndDate.Value:O}");
            this.temporaryEmergencyMode = new CancellationTokenSource(emergencyModeDuration);
            this.temporaryEmergencyMode.Token.Register(() => this.InterruptIfTimeElapsed());
            this.TriggerEmergencyModeChanged();
        }
    }

    /// <summary>
    /// Moves the end date and re-arms the timeout, but leaves IsEmergencyMode and the connection
    /// service as they are.
    /// </summary>
    private void ProlongTemporaryEmergencyModeInternal(TimeSpan emergencyModeDuration)
    {
        lock(this.emergencyModeLock)
        {
            this.emergencyModeEndDate = new EmergencyModeEndDate(this.timeProvider.Now + emergencyModeDuration);
            this.logger.Warn($"SmartClient stays in offline mode until {this.emergencyModeEndDate.Value:O}");
            this.temporaryEmergencyMode?.Dispose();
            this.temporaryEmergencyMode = new CancellationTokenSource(emergencyModeDuration);
            this.temporaryEmergencyMode.Token.Register(() => this.InterruptIfTimeElapsed());
            this.TriggerEmergencyModeChanged();
        }
    }

    /// <summary>
    /// Timeout callback: the source's timer and the time provider can disagree, so the end date is
    /// checked again against the time provider.
    /// </summary>
    private void InterruptIfTimeElapsed()
    {
        lock(this.emergencyModeLock)
        {
            var timedifference = this.emergencyModeEndDate!.Value - this.timeProvider.Now;
            // Example: end date 10:15:00 and callback at 10:14:58 by the provider's clock, so a
            // new two-second timeout is armed instead of ending the period.
            if (timedifference > TimeSpan.Zero)
            {
                this.logger.Info($"Emergency Mode end was triggered {timedifference:g} before the expected system clock time.");
                this.temporaryEmergencyMode?.Dispose();
                this.temporaryEmergencyMode = new CancellationTokenSource(timedifference);
                this.temporaryEmergencyMode.Token.Register(() => this.InterruptIfTimeElapsed());
            }
            else
            {
                // Wakes the current runner so the next check happens now rather than after a full
                // interval; switching the mode off is left to the polling callbacks.
                this.emergencyModeRunner?.Interrupt();
            }
        }
    }

    /// <summary>
    /// Clears the end date and flag, re-enables the connection, releases the timeout and raises the
    /// event, all under the lock.
    /// </summary>
    private void DisableTemporaryEmergencyModeInternal()
    {
        lock(this.emergencyModeLock)
        {
            this.emergencyModeEndDate = null;
            this.IsEmergencyMode = false;
            this.uniflowOnlineConnectionService.Enable();
            this.logger.Warn("SmartClient has exited offline mode.");
            this.temporaryEmergencyMode?.Dispose();
            this.temporaryEmergencyMode = null;
            this.TriggerEmergencyModeChanged();
        }
    }

    private void TriggerEmergencyModeChanged()
    {
        this.EmergencyModeChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Turns a status response into offline minutes, where 0 means stay online.
    /// </summary>
    private uint EvaluateEmergencyModeStatusRemainingMinutes(EmergencyModeStatusResponse? emergencyModeStatusResponse)
    {
        if (emergencyModeStatusResponse is null)
        {
            this.logger.Info("Emergency mode status: Emergency mode is disabled.");
            return 0;
        }

        // The hard and soft checks both read the same PrintSubmission component and differ only in
        // its Mode.
        var hardEmergencyStatus = emergencyModeStatusResponse.Components?.PrintSubmission;
        if (hardEmergencyStatus is not null && hardEmergencyStatus.Mode == PrintSubmissionComponentEmergencyMode.OnlyLocal && hardEmergencyStatus.RemainingTimeInMinutes > 0)
        {
            this.logger.Info($"Emergency mode status flag: Hard Emergency mode is enabled for {hardEmergencyStatus.RemainingTimeInMinutes} minutes.");
            return hardEmergencyStatus.RemainingTimeInMinutes;
        }

        var softEmergencyStatus = emergencyModeStatusResponse.Components?.PrintSubmission;
        if (softEmergencyStatus is not null && softEmergencyStatus.Mode == PrintSubmissionComponentEmergencyMode.Unchanged && softEmergencyStatus.RemainingTimeInMinutes > 0)
        {
            // Soft mode applies only when zero-trust configuration and budgeting are both off;
            // otherwise 0 is returned without the global value being read, e.g. Unchanged with 20
            // minutes and budgeting on gives 0 even if the global value is 60.
            if (!this.universalOutputQueueIppConfiguration.IsZeroTrustConfigurationEnabled && !this.emergencyModeConfiguration.IsBudgetingEnabled)
            {
                this.logger.Info($"Emergency mode status flag: Soft Emergency mode is enabled for {softEmergencyStatus.RemainingTimeInMinutes} minutes.");
                return softEmergencyStatus.RemainingTimeInMinutes;
            }
            else
            {
                this.logger.Info($"Emergency mode status flag: Soft Emergency mode is enabled for {softEmergencyStatus.RemainingTimeInMinutes} minutes, but not applicable based on current SmartClient configuration.");
                return 0;
            }
        }

        // Reached when neither the OnlyLocal nor the Unchanged branch returned; the top-level
        // remaining time is then used as it is.
        if (emergencyModeStatusResponse.RemainingTimeInMinutes > 0)
        {
            this.logger.Info($"Emergency mode status flag: Global Emergency mode is enabled for {emergencyModeStatusResponse.RemainingTimeInMinutes} minutes, but not applicable based on current SmartClient configuration.");
            return emergencyModeStatusResponse.RemainingTimeInMinutes;
        }

        this.logger.Info($"Emergency mode status flag: Global Emergency mode is disabled.");
        return 0;
    }
}
