/*
 * Emergency-mode settings: a budgeting flag and the PDF-mailbox printers, replaced together by
 * Update.
 */
using System.Collections.Immutable;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface IEmergencyModeConfiguration
{
    bool IsBudgetingEnabled { get; }

    IImmutableList<IPdfMailboxPrinter> Printers { get; }

    void Update(bool isBudgetingEnabled
        , IImmutableList<IPdfMailboxPrinter> printers);
}
