/*
 * Wraps print jobs under a momjoblist root with version 1.0, each job a repeated momjobinfo
 * element with no extra wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	[XmlRoot("momjoblist")]
	public sealed class PrintJobInfoList
	{
		[XmlAttribute("version")]
		public string Version { get; set; } = "1.0";
		
		[XmlElement("momjobinfo")]
		public List<PrintJobInfo> PrintJobInfos { get; set; } = new List<PrintJobInfo>();
	}
}
