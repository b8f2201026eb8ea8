/*
 * Holds two immutable lists of printer names, for secure input printers and for accounting-only
 * printers. It sits inside LocalPeerConfiguration, which listens to ConfigurationChanged so that
 * Update leads to the local peer file being saved.
 */
using Newtonsoft.Json;

using FenriVo.SmartClient.Shared.Logic.Configuration;

using System;
using System.Collections.Immutable;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    internal sealed class PrinterMonitoringConfiguration : IPrinterMonitoringConfiguration
    {
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        [JsonProperty("SecureInputPrinterNames")]
        public IImmutableList<String> SecureInputPrinterNames { get; private set; } = ImmutableList<String>.Empty;

        [JsonProperty("AccountingOnlyPrinterNames")]
        public IImmutableList<String> AccountingOnlyPrinterNames { get; private set; } = ImmutableList<String>.Empty;

        public PrinterMonitoringConfiguration()
        {
        }

        /// <summary>
        /// Both lists are replaced together and then one change event is raised.
        /// </summary>
        public void Update(IImmutableList<String> securePrinterInputNames, IImmutableList<String> accountingOnlyPrinterNames)
        {
            SecureInputPrinterNames = securePrinterInputNames;
            AccountingOnlyPrinterNames = accountingOnlyPrinterNames;
            NotifyConfigurationChanged();
        }

        public event EventHandler ConfigurationChanged;

        private void NotifyConfigurationChanged()
        {
            // The delegate is copied to a local before the null check, so an unsubscribe on
            // another thread cannot leave a null between the check and the call.
            var handler = ConfigurationChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
