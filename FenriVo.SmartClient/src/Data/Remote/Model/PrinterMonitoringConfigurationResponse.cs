using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using System.Security.Cryptography.X509Certificates;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class PrinterMonitoringConfigurationResponse
	{
		/// <summary>
		/// Defaults to an empty list so a reply without this property still gives a usable
		/// collection.
		/// </summary>
		[JsonProperty("PrinterMonitoringRules")]
		public List<PrinterMonitoringRule> PrinterMonitoringRules { get; set; } = new List<PrinterMonitoringRule>();
		
		[JsonConstructor]
		private PrinterMonitoringConfigurationResponse()
		{
		}

		/// <summary>
		/// Left as the empty Guid when the property is absent from the JSON.
		/// </summary>
		[JsonProperty("PeersConfigurationId")]
		public Guid PeersConfigurationId { get; set; }
		
		/// <summary>
		/// Gets a value indicating whether these rules enforce a use of the secure print.
		/// </summary>
		[JsonProperty("EnableSecurePrint")]
		public bool EnableSecurePrint { get; set; }

		/// <summary>
		/// Gets a value indicating whether these monitoring rules can be extended by additional rules originating
		/// from a different source.
		/// </summary>
		/// <value>
		/// <c>true</c> if these rules can be extended; otherwise, <c>false</c>.
		/// </value>
		[JsonProperty("CreateMoreRules")]
		public bool CreateMoreRules { get; set; }

		/// <summary>
		/// Gets a value indicating whether the rules enforce the accounting-only mode.
		/// </summary>
		[JsonProperty("EnableAccountingOnly")]
		public bool EnableAccountingOnly { get; set; }
	}
}
