/*
 * Maps an XML error element whose message attribute carries the error text.
 */
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	[XmlRoot("error")]
	public sealed class Error
	{		
		[XmlAttribute("message")]
		public string Message { get; set; }
	}
}
