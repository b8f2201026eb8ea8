/*
 * Keeps an up-to-date set of the machine's non-loopback IPv4 addresses and raises AddressesChanged
 * when that set is replaced. The set is captured once in the constructor, then refreshed in two
 * ways: on each operating-system address-change notification, and by a background loop that
 * re-scans every minute. Both writers swap in a fresh set under addressesMutex, which readers of
 * Addresses also take, and raise the event only after releasing it. Disposing cancels the loop's
 * wait and unsubscribes from the notifications.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer.Internal;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.Utility.System;

internal sealed class LocalIPAddressesMonitor : ManagedResource, ILocalIPAddressesMonitor
{
    private readonly ILogger logger;
    /// <summary>
    /// Binary semaphore guarding the addresses reference; it is not reentrant, so code holding it
    /// must not read Addresses or raise AddressesChanged.
    /// </summary>
    private readonly SemaphoreSlim addressesMutex = new(1, 1);
    private CancellationTokenSource cancellation = new();
    /// <summary>
    /// Assigned in the constructor before any reader or writer runs, which is why later code
    /// dereferences it with the null-forgiving operator; updates replace the set rather than
    /// editing it.
    /// </summary>
    private HashSet<IPAddress>? addresses;
    private Task? pollingTask;
    /// <summary>
    /// Volatile so the polling loop on a pool thread sees the flag set by DisposeManaged.
    /// </summary>
    private volatile bool isStopping;

    public LocalIPAddressesMonitor(ILogger logger)
    {
        this.logger = logger;

        // The initial scan is accepted even when empty, unlike later notification-driven scans.
        HashSet<IPAddress> initialAddresses = FindLocalIPAddresses();
        LogAddresses(initialAddresses);
        this.logger.Debug("Accepting IP addresses on startup");
        addresses = initialAddresses;

        this.logger.Debug("Starting monitoring local IP addresses...");
        // Subscribed before Start, so changes after construction reach the set through either
        // path.
        NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;

        Start();
    }

    public event Events.EventHandler<ILocalIPAddressesMonitor, EventArgs>? AddressesChanged;

    public IReadOnlyCollection<IPAddress> Addresses
    {
        get
        {
            addressesMutex.Wait();
            try
            {
                // Returns the current set object; since writers swap in new sets instead of
                // mutating this one, the caller keeps a consistent snapshot.
                return addresses!;
            }
            finally
            {
                addressesMutex.Release();
            }
        }
    }

    protected override void DisposeManaged()
    {
        logger.Debug("Stopping monitoring local IP addresses.");

        // The flag stops the loop at its next check, while cancelling ends the pending Task.Delay
        // at once with OperationCanceledException, which the loop's outer handler logs at Info.
        isStopping = true;
        cancellation.Cancel();

        NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;

        logger.Debug("Stopped monitoring local IP addresses.");
    }

    private static HashSet<IPAddress> FindLocalIPAddresses()
    {
        // Takes every unicast address of every non-loopback interface and keeps only IPv4 ones;
        // interface up or down state is not checked, and the HashSet collapses an address seen on
        // two interfaces into one entry.
        return new HashSet<IPAddress>(
            from nic in NetworkInterface.GetAllNetworkInterfaces()
            where nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
            from ua in nic.GetIPProperties()
                .UnicastAddresses
            select ua.Address
            into ip
            where ip.AddressFamily == AddressFamily.InterNetwork
            select ip);
    }

    private void NetworkChange_NetworkAddressChanged(object? sender, EventArgs? args)
    {
        logger.Debug("called NetworkChange_NetworkAddressChanged");
        HashSet<IPAddress> newAddresses = FindLocalIPAddresses();
        LogAddresses(newAddresses);

        // An empty scan is ignored here, so a brief loss of all addresses keeps the previous set;
        // the poller, in contrast, accepts an empty set.
        if (newAddresses.Any())
        {
            logger.Debug("Accepting new IP addresses");
            addressesMutex.Wait();
            try
            {
                addresses = newAddresses;
            }
            finally
            {
                addressesMutex.Release();
            }

            // Raised after every non-empty scan, even one matching the current set, and outside
            // the lock so handlers can read Addresses without blocking.
            AddressesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private void LogAddresses(HashSet<IPAddress> addressesToLog)
    {
        string addressesAsPrintableString = addressesToLog.Any()
            ? string.Join(", ", addressesToLog)
            : "(not available)";

        logger.Debug($"Local IP addresses: {addressesAsPrintableString}.");
    }

    private void LogPolledNewAddresses(HashSet<IPAddress> addressesToLog)
    {
        // Differs from LogAddresses only in the message prefix; an empty set prints "(not
        // available)".
        string addressesAsPrintableString = addressesToLog.Any()
            ? string.Join(", ", addressesToLog)
            : "(not available)";

        logger.Debug($"Polled for new local IP addresses: {addressesAsPrintableString}.");
    }

    private void Start()
    {
        pollingTask = Task.Run(
            async () =>
            {
                try
                {
                    while (!isStopping)
                    {
                        try
                        {
                            // Decided inside the lock but acted on after releasing it, so event
                            // handlers never run while the semaphore is held.
                            bool shouldTriggerEvent = false;

                            HashSet<IPAddress> polledAddresses = FindLocalIPAddresses();
                            await addressesMutex.WaitAsync();
                            try
                            {
                                // SetEquals ignores order, so an unchanged address list raises no
                                // event; any difference, including becoming empty, replaces the
                                // set.
                                if (!addresses!.SetEquals(polledAddresses))
                                {
                                    LogPolledNewAddresses(polledAddresses);
                                    addresses = polledAddresses;
                                    shouldTriggerEvent = true;
                                }
                            }
                            finally
                            {
                                addressesMutex.Release();
                            }

                            if (shouldTriggerEvent)
                            {
                                logger.Debug("Accepting new polled IP addresses");
                                AddressesChanged?.Invoke(this, EventArgs.Empty);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            cancellation = new CancellationTokenSource();
                        }

                        // Waits one minute between scans; this is where cancellation from
                        // DisposeManaged normally surfaces.
                        await Task.Delay(PollingInterval, cancellation.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    logger.Info("IP monitoring terminated due to signalled termination.");
                }
                catch (Exception ex)
                {
                    // Any other exception ends polling for good, though notification-driven
                    // updates continue until disposal.
                    logger.Fatal($"IP monitoring terminated abnormally: {ex.Message}");
                    logger.Debug($"Details: {ex}");
                }
            }, cancellation.Token);
    }

    private static readonly TimeSpan PollingInterval = TimeSpan.FromMinutes(1);
}
