/*
 * Reports one job's outcome by jobid; the error element defaults to an Error with no message.
 */
using System;
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class PrintJobProcessingResult
	{
		[XmlAttribute("jobid")]
		public Guid JobId { get; set; }
		
		[XmlElement("error")]
		public Error Error { get; set; } = new Error();
	}
}
