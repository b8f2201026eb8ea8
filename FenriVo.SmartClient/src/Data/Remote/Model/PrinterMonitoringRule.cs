using System;
using JetBrains.Annotations;

using System.Security.Cryptography.X509Certificates;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class PrinterMonitoringRule
	{
		[JsonConstructor]
		private PrinterMonitoringRule()
		{
		}
		
		/// <summary>
		/// Gets a value indicating whether the rules is a managed folder, a printer, or a special rule.
		/// </summary>
		[JsonProperty("RuleType")]
		[JsonConverter(typeof(StringEnumConverter))]
		public PrinterMonitoringRuleType RuleType { get; set; }

		/// <summary>
		/// Gets or sets a wildcard pattern used for including printers or managed folders by Spooler Name.
		/// </summary>
		[JsonProperty("IncludeSpoolerNames")]
		public string IncludeSpoolerNames { get; set; }

		/// <summary>
		/// Gets or sets a wildcard pattern used for excluding printers or managed folders by Spooler Name.
		/// </summary>
		[JsonProperty("ExcludeSpoolerNames")]
		public string ExcludeSpoolerNames { get; set; }

		/// <summary>
		/// Gets or sets a wildcard pattern used for including printers by driver name. Use this for including a specific
		/// printer but allow all spoolers.
		/// </summary>
		[JsonProperty("IncludeDriverNames")]
		public string IncludeDriverNames { get; set; }

		/// <summary>
		/// Gets or sets a wildcard pattern used for excluding printers by driver name.
		/// </summary>
		[JsonProperty("ExcludeDriverNames")]
		public string ExcludeDriverNames { get; set; }

		/// <summary>
		/// Gets or sets the price profile to use when monitoring these printers (and subject to
		/// what is configured in the management server.
		/// </summary>
		[JsonProperty("PriceProfileId")]
		public Guid PriceProfileId { get; set; }

		/// <summary>
		/// Gets or sets the respective behavior when the PDL-based workflow is used when monitoring these printers (and subject to
		/// what is configured in the management server.
		/// </summary>
		[JsonProperty("Workflow")]
		public string Workflow { get; set; }
	}
}
