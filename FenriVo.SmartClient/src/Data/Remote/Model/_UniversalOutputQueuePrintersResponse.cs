/*
 * Maps one JSON page of output-queue printers: the entries, the total count and whether a limit
 * was exceeded. Both types are created only by Json.NET through private constructors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	public sealed class UniversalOutputQueuePrintersResponse
	{
		/// <summary>
		/// Starts as an empty list, so a reply without Values still yields a non-null collection.
		/// </summary>
		[JsonProperty("Values")]
		public List<UniversalOutputQueuePrinter> Values { get; set; } = new List<UniversalOutputQueuePrinter>(0);
		
		[JsonProperty("TotalCount")]
		public uint TotalCount { get; set; }
		
		[JsonProperty("ExceededLimit")]
		public bool ExceededLimit { get; set; }
		
		[JsonConstructor]
		private UniversalOutputQueuePrintersResponse() {}
	}
	
	public sealed class UniversalOutputQueuePrinter
	{
		[JsonProperty("Id")]
		public System.Guid Id { get; set; }
		
		[JsonProperty("Name")]
		public string Name { get; set; }
		
		[JsonProperty("SerialNumber")]
		public string SerialNumber { get; set; }
		
		[JsonProperty("Vendor")]
		public string Vendor { get; set; }
		
		[JsonProperty("Model")]
		public string Model { get; set; }
		
		/// <summary>
		/// The address and IPP URI stay raw strings; nothing here parses or checks them.
		/// </summary>
		[JsonProperty("IpAddress")]
		public string IpAddress { get; set; }
		
		[JsonProperty("Location")]
		public string Location { get; set; }
		
		[JsonProperty("IppPrinterUri")]
		public string IppPrinterUri { get; set; }
		
		[JsonConstructor]
		private UniversalOutputQueuePrinter() {}
	}
}
