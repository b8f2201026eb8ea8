/*
 * Lists service endpoint strings, each serialized as its own service element inside the containing
 * jobinformation element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class PrintJobProcessingInformation
	{
		[XmlElement("service")]
		public List<string> InformationEndpoints { get; set; } = new List<string>();
	}
}
