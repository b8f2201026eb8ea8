/*
 * Requests processing of one job: a jobid attribute, repeated jobinformation elements and a single
 * process element, which starts as an empty PrintJobProcess.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class PrintJobProcessingRequest
	{
		[XmlAttribute("jobid")]
		public Guid JobId { get; set; }
		
		[XmlElement("jobinformation")]
		public List<PrintJobProcessingInformation> JobInformation { get; set; } = new List<PrintJobProcessingInformation>();
		
		[XmlElement("process")]
		public PrintJobProcess Process { get; set; } = new PrintJobProcess();
	}
}
