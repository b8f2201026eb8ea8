/*
 * Reads a momjobprocessingresults root holding a result string and per-job details; here version
 * is a child element, not an attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	[XmlRoot("momjobprocessingresults")]
	public sealed class PrintJobProcessingResultList
	{
		[XmlElement("version")]
		public string Version { get; set; } = "1.0";
		
		[XmlElement("result")]
		public string Result { get; set; }
		
		[XmlElement("momjobprocessingresult")]
		public List<PrintJobProcessingResult> Details { get; set; } = new List<PrintJobProcessingResult>();
	}
}
