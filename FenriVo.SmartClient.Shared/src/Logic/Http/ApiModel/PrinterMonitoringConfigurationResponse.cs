/*
 * JSON DTO for printer monitoring settings; Newtonsoft creates it through the private
 * JsonConstructor and fills the public setters, so code outside the class cannot construct it with
 * new.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    /// <summary>DTO for Printer Monitoring JSON data.</summary>
    public sealed class PrinterMonitoringConfigurationResponse
    {
        [JsonConstructor]
        private PrinterMonitoringConfigurationResponse()
        {
        }

        #region Properties

        /// <summary>
        /// Remains Guid.Empty when the JSON omits it.
        /// </summary>
        [JsonProperty("PeersConfigurationId")]
        public Guid PeersConfigurationId { get; set; }

        /// <summary>
        /// Keeps its empty list when the JSON omits the property.
        /// </summary>
        [JsonProperty("PrinterMonitoringRules")]
        public List<PrinterMonitoringRule> PrinterMonitoringRules { get; set; } = new();

        [JsonProperty("EnableSecurePrint")]
        public bool EnableSecurePrint { get; set; }

        [JsonProperty("CreateMoreRules")]
        public bool CreateMoreRules { get; set; }

        [JsonProperty("EnableAccountingOnly")]
        public bool EnableAccountingOnly { get; set; }

        #endregion Properties
    }
}
