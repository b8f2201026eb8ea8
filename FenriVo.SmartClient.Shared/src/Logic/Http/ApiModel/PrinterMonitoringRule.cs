/*
 * One printer monitoring rule read from JSON: a rule type, include and exclude name filters for
 * spoolers and drivers kept as raw strings, a price profile id and a workflow string.
 */
using Newtonsoft.Json;
using System;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    /// <summary>DTO for Printer Monitoring rule JSON data.</summary>
    public sealed class PrinterMonitoringRule
    {
        [JsonConstructor]
        private PrinterMonitoringRule()
        {
        }

        #region Properties

        /// <summary>
        /// By default Newtonsoft accepts this enum as either its name or its number.
        /// </summary>
        [JsonProperty("RuleType")]
        public PrinterMonitoringRuleType RuleType { get; set; }

        [JsonProperty("IncludeSpoolerNames")]
        public string? IncludeSpoolerNames { get; set; }

        [JsonProperty("ExcludeSpoolerNames")]
        public string? ExcludeSpoolerNames { get; set; }

        [JsonProperty("IncludeDriverNames")]
        public string? IncludeDriverNames { get; set; }

        [JsonProperty("ExcludeDriverNames")]
        public string? ExcludeDriverNames { get; set; }

        /// <summary>
        /// Remains Guid.Empty when the JSON omits it.
        /// </summary>
        [JsonProperty("PriceProfileId")]
        public Guid PriceProfileId { get; set; }

        [JsonProperty("Workflow")]
        public string? Workflow { get; set; }

        #endregion Properties
    }
}
