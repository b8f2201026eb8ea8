/*
 * Starts asynchronous retrieval of devices and returns the current PDF-mailbox and IPP printer
 * lists as immutable snapshots.
 */
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.Devices;

public interface IDeviceManagementService
{
    Task StartDevicesRetrievalAsync(CancellationToken cancellationToken);

    IImmutableList<IPdfMailboxPrinter> GetPdfMailboxDevices();

    IImmutableList<IIppPrinter> GetIppDevices();
}
