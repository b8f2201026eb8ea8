using Newtonsoft.Json;

using FenriVo.SmartClient.Data.Configuration.Abstraction;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
    /// <summary>
    /// Both lists are ObservableCollections, so any add, remove or replace raises
    /// ConfigurationChanged. This includes items that Json.NET fills in during load.
    /// </summary>
    internal sealed class PrinterMonitoringConfiguration : IPrinterMonitoringConfiguration
    {
        [JsonProperty("SecureInputPrinterNames")]
        public IList<String> SecureInputPrinterNames { get; } = new ObservableCollection<String>();

        [JsonProperty("AccountingOnlyPrinterNames")]
        public IList<String> AccountingOnlyPrinterNames { get; } = new ObservableCollection<String>();

        public PrinterMonitoringConfiguration()
        {
            ((INotifyCollectionChanged)SecureInputPrinterNames).CollectionChanged += (sender, args) => NotifyConfigurationChanged();
            ((INotifyCollectionChanged)AccountingOnlyPrinterNames).CollectionChanged += (sender, args) => NotifyConfigurationChanged();
        }

        public event EventHandler ConfigurationChanged;

        private void NotifyConfigurationChanged()
        {
            // Copying the handler first avoids a race if a subscriber is removed between the check
            // and the call.
            var handler = ConfigurationChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
