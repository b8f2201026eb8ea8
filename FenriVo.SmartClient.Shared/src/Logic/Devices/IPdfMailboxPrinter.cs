/*
 * An IPP printer that also has a mailbox to receive PDF documents.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

public interface IPdfMailboxPrinter : IIppPrinter, ISelectablePrinter
{
    DeviceCpcaMailbox CpcaMailbox { get; }
}
