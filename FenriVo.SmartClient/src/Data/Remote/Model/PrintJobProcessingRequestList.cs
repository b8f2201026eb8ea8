/*
 * Batches processing requests under a momjobprocessingrequests root with version attribute 1.0,
 * each request a repeated momjobprocessingrequest element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	[XmlRoot("momjobprocessingrequests")]
	public sealed class PrintJobProcessingRequestList
	{
		[XmlAttribute("version")]
		public string Version { get; set; } = "1.0";
		
		[XmlElement("momjobprocessingrequest")]
		public List<PrintJobProcessingRequest> Requests { get; set; } = new List<PrintJobProcessingRequest>();
	}
}
